/*
 * Shows a confirmation popup for buying a bait pack. ShowPopup assigns BaitProduct and BaitSales,
 * whose setters fill the card, labels and currency icon, and then shows the popup. OnClickBuy
 * checks the player's funds in the product's currency: it either opens the charge popup or sends
 * the purchase request through the loading popup. After a success, the two scene delegates receive
 * the product data and the raw response once the user dismisses the message.
 */
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class PopupBuyBait : CommonPopup {

	public UILabel labelPrice;
	public UILabel labelAmount;
	public UILabel labelBaitName;
	public UILabel labelBaitDesc;
	public GameObject iconNep;
	public GameObject iconTune;
	public BaitCard baitCard;

	public GameObject CommonHeaderPrefab;
	public CommonHeader.HeaderOptions headerOption;

	public AudioClip soundBuyBait;

	private CommonHeader header;

	private Product baitSales;
	private BaitProduct baitProduct;

	//Scene에서 처리해야 하는 작업을 delegate
	public System.Action<BaitProduct, Product> onCompleteBuyBait;
	public System.Action<object> onPurchaseBait;

	void Awake() {
		Vector3 pos = transform.localPosition;
		pos.z = -40;
		transform.localPosition = pos;

		//Header
		if(CommonHeaderPrefab != null) {
			header = NGUITools.AddChild(gameObject, CommonHeaderPrefab).GetComponent<CommonHeader>();
			pos = header.transform.localPosition;
			pos.z = - 3;
			header.transform.localPosition = pos;
			header.Options = headerOption;
		}
	}

	
	public void ShowPopup(BaitProduct baitProduct, Product product) {
		Player player = SessionUtil.FindPlayer();
		if (player == null) {
			return;
		}

		// Both setters dereference their value, so neither argument may be null.
		BaitProduct = baitProduct;
		BaitSales = product;
		Show();
	}


	private Product BaitSales {
		get {
			return baitSales;
		}

		set {
			baitSales = value;

			if(iconNep != null) {
				// When the currency is NEP or TUNE, exactly one icon is shown. Any other currency
				// shows neither.
				iconNep.SetActive(baitSales.priceMoneyType == MoneyType.NEP);
			}

			if(iconTune != null) {
				iconTune.SetActive(baitSales.priceMoneyType == MoneyType.TUNE);
			}

			if(labelPrice != null) {
				labelPrice.text = string.Format("{0}", baitSales.price);
			}

			if(labelAmount != null) {
				// The localized text is a format string, and the bait amount fills {0}.
				labelAmount.text = string.Format(Localization.Localize("POPUP_BUY_BAIT"), baitSales.baitAmount);
			}
		}
	}

	private BaitProduct BaitProduct {
		get {
			return baitProduct;
		}
		set {
			baitProduct = value;

			if(baitCard != null) {
				baitCard.framed = false;
				baitCard.BaitProduct = baitProduct;
			}

			if(labelBaitName != null) {
				labelBaitName.text = baitProduct.baitName;
			}

			if(labelBaitDesc != null) {
				labelBaitDesc.text = baitProduct.baitDescription;
			}
		}
	}


	private void OnClickBuy() {
		Player player = SessionUtil.FindPlayer();
		if(player == null)	return ;

		if (SceneManager.Instance == null) {
			return ;
		}

		// Example: a price of 100 NEP with 80 NEP held opens the NEP charge popup, and no request
		// is sent.
		if(!player.HasMoney(baitSales.priceMoneyType, BaitSales.price)) {
			SceneManager.Instance.PopupChargeMoney(baitSales.priceMoneyType);
			return ;
		}

		BuyBait();
	}

	private void BuyBait() {
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.PurchaseBait(baitSales.productNum), (r) => OnCompleteBuy(r), OnErrorPurchase);
	}

	private void OnCompleteBuy(object obj) {
		Hide();

		// Buy Bait Sound
		if(soundBuyBait != null) {
			NGUITools.PlaySound(soundBuyBait);
		}

		// The delegates run only after the user closes the success message, so the scene handles
		// the result after the popup has gone.
		SceneManager.Instance.ShowMessage("POPUP_COMPLETE_BAIT", () => {
			//정보 복사 및 이벤트 처리는 상위의 Scene에게 맡긴다.
			if(onCompleteBuyBait != null) {
				onCompleteBuyBait(baitProduct, baitSales);
			}

			//구매 결과를 넘겨준다. 미끼 잘 받았다고 하면 됨.
			if(onPurchaseBait != null) {
				onPurchaseBait(obj);
			}
		});
	}

	/// <summary>
	/// On a server error the popup and the loading popup close, and the server's message text is
	/// shown as is.
	/// </summary>
	private bool OnErrorPurchase(int code, string msg) {
		Hide();
		SceneManager.Instance.Popup("LoadingPopup").Hide();
		SceneManager.Instance.ShowMessage(msg);
		return true;
	}



}
