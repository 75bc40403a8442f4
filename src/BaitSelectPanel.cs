/*
 * Shows the bait products of a stage as a list of cards and lets the player pick one: focusing a
 * card fills the name, description and price labels and switches between the use and buy buttons.
 * Use sends a new Bait built from the selected product back to the previous scene through
 * SceneManager.GoBack, while buy first asks for confirmation and then sends a purchase request
 * through a loading popup. Show takes the Stage as its first parameter and runs Init before the
 * base panel is shown.
 */
using UnityEngine;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Panel/BaitSelectPanel")]
public class BaitSelectPanel : PanelBase
{
	[System.Serializable]
	public class BaitListView : ListView<BaitCard, BaitProduct>
	{
		protected override void InitItem(BaitCard card, BaitProduct bait)
		{
			card.BaitProduct = bait;
		}
	}

	public BaitListView ListView;

	public UILabel BaitNameLabel;
	public UILabel BaitDescriptionLabel;

	public GameObject UseButtonPanel;
	public UIImageButton UseButton;
	public GameObject BuyButtonPanel;
	public UILabel BaitPriceLabel;
	public UISprite BaitPriceSprite;
	public AudioClip buyComplete;

	Stage stage;
	BaitCard selected;
	bool resetScrollPosition;

	void Start()
	{
		Init(stage);
	}

	void Update()
	{
		if (resetScrollPosition)
		{
			resetScrollPosition = false;
			ListView.ResetPosition();
		}
	}

	void OnAddListItem(BaitCard card, BaitProduct bait)
	{
		if (selected == null)
		{
			OnFocusBaitCard(card);
		}
	}

	void Init(Stage stage)
	{
		this.stage = stage;

		// The callbacks are wired before InitList so that OnAddListItem can focus the first card
		// added, as nothing is selected after ClearFocus.
		ListView.OnAddItem = OnAddListItem;
		ListView.OnPressItem = OnFocusBaitCard;

		ClearFocus();
		ListView.InitList(stage == null ? null : stage.baitProducts);
	}

	void ClearFocus()
	{
		selected = null;
		BaitPriceLabel.text = "0";
		BaitNameLabel.text = string.Empty;
		BaitDescriptionLabel.text = string.Empty;
		UseButtonPanel.SetActive(true);
		UseButton.isEnabled = false;
		BuyButtonPanel.SetActive(false);
	}

	void OnFocusBaitCard(BaitCard card)
	{
		if (selected != card)
		{
			if (selected != null)
			{
				selected.Focused = false;
			}

			selected = card;

			if (card != null)
			{
				BaitProduct bait = card.BaitProduct;
				card.Focused = true;
				BaitNameLabel.text = bait.baitName;
				BaitDescriptionLabel.text = bait.baitDescription;
				// The price comes from the first entry of products only, formatted with thousands
				// separators, so 1500 shows as "1,500" in an English culture.
				BaitPriceLabel.text = bait.products[0].price.ToString("N0");
				BaitPriceSprite.spriteName = SpriteName.MoneyTypeIcon(bait.products[0].priceMoneyType);
				// An amount above zero shows an enabled use button, zero shows only the buy panel,
				// and a negative amount leaves both panels hidden.
				UseButtonPanel.SetActive(bait.amount > 0);
				UseButton.isEnabled = bait.amount > 0;
				BuyButtonPanel.SetActive(bait.amount == 0);
			}
			else
			{
				ClearFocus();
			}
		}
	}

	void OnClickUse()
	{
		BaitProduct bp = selected.BaitProduct;
		Bait b = new Bait();
		b.baitNum = bp.baitNum;
		b.baitName = bp.baitName;
		b.baitType = bp.BaitType;
		SceneManager.GoBack(b);
	}

	void OnPurchaseBait(bool result)
	{
	}

	void RequestPurchaseBait()
	{
		// The sale number of the selected card's field product identifies the purchase, and the
		// popup passes the request's success flag to OnPurchaseBait.
		SceneManager.Popup<LoadingPopup>("LoadingPopup").ShowProgress(ApiRequestFactory.PurchaseBait(selected.BaitFieldProduct.baitSale.salesNum), OnPurchaseBait);
	}

	void OnClickBuy()
	{
		SceneManager.Popup<CommonPopup>("CommonPopup")
			.Show(
				CommonPopup.ButtonType.OK_CANCEL,
				"CONFIRM_BUY_BAIT",
				RequestPurchaseBait
				);
	}

	public override void Show(params object[] param)
	{
		// A missing first parameter, or one that is not a Stage, gives a null stage, which passes
		// a null list to InitList.
		Init (param.Length < 1 ? null : param[0] as Stage);
		base.Show();
	}
}
