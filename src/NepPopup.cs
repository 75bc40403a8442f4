/*
 * Shows a popup for buying in-app currency packs. ShopPopup shows the popup and starts LoadShop,
 * which fetches shop information behind a loading popup and then has Initialize lay out one button
 * per product. A click hands the chosen product to the shared IAP component and registers
 * HandleonPaymentComplete, which later runs okAction or cancelAction and removes the popup. Awake
 * keeps only one instance, and OnEnable finds or creates the IAP object by name. The remaining
 * handlers reset productPurchase and the loading indicator, send a charge request from store
 * results, or report success or failure.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class NepPopup : CommonPopup {

	public AudioClip soundBuyNepSuccess;

	public GameObject CommonHeaderPrefab;
	public CommonHeader.HeaderOptions headerOption;

	public GameObject IAPobject;

	/// <summary>
	/// Button slots in three columns (x -290, 0, 290) and two rows (y 100, -120). Initialize picks
	/// a slot by product order, so shop.nepProducts must hold at most six entries.
	/// </summary>
	static Vector3[] nepButtonPosition = new Vector3[]{
		new Vector3(-290, 100, 0),
		new Vector3(0, 100, 0),
		new Vector3(290, 100, 0),
		new Vector3(-290, -120, 0),
		new Vector3(0, -120, 0),
		new Vector3(290, -120, 0)
	};

	public GameObject ButtonNepPrefab;

	private Shop shop;
	private CommonHeader header;
	private IAPobject iapObject;
	private Product productPurchase;
	private bool processing;
	private List<Product> nepList;


	void Awake() {
		//중복 삭제
		NepPopup[] popups = FindObjectsOfType<NepPopup>();
		foreach(NepPopup pop in popups) {
			if(pop != this) {
				Destroy(pop.gameObject);
			}
		}

		Vector3 pos = transform.localPosition;
		pos.z = -400;
		transform.localPosition = pos;

		//Header
		if(CommonHeaderPrefab != null) {
			// The header is created as a child, placed 3 units in front of the popup on z, and
			// given the options set in the inspector.
			header = NGUITools.AddChild(gameObject, CommonHeaderPrefab).GetComponent<CommonHeader>();
			pos = header.transform.localPosition;
			pos.z = - 3;
			header.transform.localPosition = pos;
			header.Options = headerOption;
		}
	}

	void OnEnable() {
		// The lookup is by name so that every popup shares one IAP object. A newly created one
		// gets the same name so later lookups find it.
		GameObject go = GameObject.Find("IAPobject");
		if(go == null) {
			go = Instantiate(IAPobject) as GameObject;
			go.name = "IAPobject";
		}

		if(go != null) {
			iapObject = go.GetComponent<IAPobject>();
		}
	}


	private static Action adg;
	public void ShopPopup(Shop s = null, Action okAction = null, Action cancelAction = null) {
		Player player = SessionUtil.FindPlayer();
		if(player == null)	return ;

		// LoadShop overwrites this value when the request returns a shop. If the callback never
		// runs, shop keeps the value passed here.
		shop = s;
		Show(okAction, cancelAction);

		StartCoroutine(LoadShop());
	}

	IEnumerator LoadShop() {
		// This is a minimum display time. If the request finishes after 0.1 s, the loop below
		// still keeps the loading popup up until 0.3 s after the start.
		float time = Time.time + 0.3f;	//최소 대기 시간

		if(SceneManager.Instance != null) {
			SceneManager.Instance.Popup("LoadingPopup").Show();
		}

		yield return StartCoroutine(ApiRequestFactory.GetShopInformation().Send<Shop>((r) => {
			shop = r;
		}));
		if(shop != null)
			Initialize();

		while(Time.time < time) {
			yield return null;
		}

		if(SceneManager.Instance != null) {
			SceneManager.Instance.Popup("LoadingPopup").Hide();
		}
	}

	private void Initialize() {
		if(ButtonNepPrefab == null)	return ;

		// Passing true includes inactive children, so every button from an earlier load is removed
		// before the list is rebuilt.
		NepListItem[] nepButtons = GetComponentsInChildren<NepListItem>(true);
		foreach(NepListItem n in nepButtons) {
			Destroy(n.gameObject);
		}

		int index = 0;
		foreach(Product prd in shop.nepProducts) {
			NepListItem item = NGUITools.AddChild(gameObject, ButtonNepPrefab).GetComponent<NepListItem>();
			item.Index = index;
			item.NepSales = prd;
			item.ClickAction = (t) => OnClickNepListItem(t);
			// The post-increment gives the first product slot 0 and the second slot 1.
			item.transform.localPosition = nepButtonPosition[index++];
			Vector3 pos = item.transform.localPosition;
			pos.z = -10f;
			item.transform.localPosition = pos;
			item.gameObject.SetActive(true);
		}
	}

	private void OnClickNepListItem(NepListItem item) {
		// The pending product is cleared first, so a failure path leaves nothing that
		// onCompletePurchase could charge.
		productPurchase = null;

		if(iapObject == null) {
			Hide();
			SceneManager.Instance.ShowMessage("NO_IAP_OBJECT", okAction, null);
		}
		else {
			if(string.IsNullOrEmpty(item.NepSales.iapProductId)) {
				Hide();
				SceneManager.Instance.ShowMessage("NO_IAP_OBJECT", okAction, null);
				return ;
			}

			productPurchase = item.NepSales;
			Debug.Log(item.NepSales.iapAppId + "--" + item.NepSales.iapProductId);
			// The callback is registered before the purchase starts, so the result of this
			// purchase comes back to this popup.
			iapObject.onPaymentComplete = HandleonPaymentComplete;

			SceneManager.Instance.LoadingIndicator(true);

			iapObject.CheckNaverAppstore();
			// For this one package, a missing store app stops the purchase. The popup closes and
			// offers to open the store page instead.
			if(Constant.packageName == "com.valvador.touchhunter.naver" && !Constant.naver_appstore_installed) {
				SceneManager.Instance.LoadingIndicator(false);
				SceneManager.Instance.Popup<NepPopup>("NepPopup").ForceHide();
				SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "NO_NAVER_APPSTORE", () => {
					Application.OpenURL("http://m.nstore.naver.com/appstore/web/detail.nhn?pkgName=com.nhn.android.appstore");
				});
			}
			else {
				// A false result means the device cannot purchase, and the user sees a message
				// tied to cancelAction. In both branches the popup is force-hidden, and the
				// outcome arrives later through HandleonPaymentComplete.
				if(!iapObject.StartPurchase(item.NepSales.iapAppId, item.NepSales.iapProductId, item.NepSales)) {
					processing = false;
					SceneManager.Instance.LoadingIndicator(false);
					SceneManager.Instance.Popup<NepPopup>("NepPopup").ForceHide();
					SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "PURCHASE_NOT_SUPPORTED_DEVICE", cancelAction);
				}
				else {
					processing = false;
					SceneManager.Instance.LoadingIndicator(false);
					SceneManager.Instance.Popup<NepPopup>("NepPopup").ForceHide();
				}
			}
		}
	}

	/// <summary>
	/// The completed flag picks between okAction and cancelAction. The popup is removed in both
	/// cases.
	/// </summary>
	public void HandleonPaymentComplete(Product prd, bool completed) {
		if(completed) {
			if(okAction != null)	okAction();
		}
		else {
			if(cancelAction != null) cancelAction();
		}

		SceneManager.Instance.RemovePopup("NepPopup");
	}

	public override void Hide() {
		// Turning the indicator off here means every path that hides this popup also clears it.
		SceneManager.Instance.LoadingIndicator(false);
		base.Hide();
	}


	private void onCancelPurchase() {
		SceneManager.Instance.LoadingIndicator(false);
		productPurchase = null;
		processing = false;
		Hide();
	}

	private void onCompletePurchase(string mdn, string ukey, string txid) {
		processing = false;
		Hide();

		// This returns early when the click was rejected or an error cleared the product, so no
		// charge request is sent without a product.
		if(productPurchase == null)	return ;

		OZIAPData iapData = new OZIAPData();
		iapData.ctn = mdn;
		iapData.ukey = ukey;
		iapData.txid = txid;
		iapData.pid = productPurchase.iapProductId;
		iapData.productNum = productPurchase.productNum;

		SceneManager.Instance.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.ChargeNep(iapData), onSuccessPurchase, OnErrorCharge);
	}

	private void onSuccessPurchase(System.Object r) {
		if(SceneManager.Instance.HeaderPanel != null) {
			SceneManager.Instance.HeaderPanel.AnimateLastChange();
		}

		if(soundBuyNepSuccess != null) {
			NGUITools.PlaySound(soundBuyNepSuccess);
		}

		SceneManager.Instance.LoadingIndicator(false);
		Hide();

		SceneManager.Instance.ShowMessage("CHARGE_NEP_SUCCESS", okAction);
	}

	private void onErrorPurchase() {
		SceneManager.Instance.ShowMessage("CHARGE_NEP_FAIL_1");
	}

	private bool OnErrorCharge(int code, string msg) {
		processing = false;
		SceneManager.Instance.LoadingIndicator(false);
		productPurchase = null;
		// The state is reset before hiding, so the next click starts clean. The user then sees the
		// cancel message.
		Hide();
		SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "IAP_PURCHASE_CANCEL");
		return true;
	}


	/// <summary>
	/// The close button takes the base class's forced-cancel path.
	/// </summary>
	void OnClickHideNepPopup() {
		OnClickForceCancel();
	}
}
