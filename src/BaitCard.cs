/*
 * BaitCommon flattens five bait sources into one set of display fields. Each constructor copies
 * only what its source carries, so a YardBait keeps amount and price at 0. BaitCard stores
 * whichever source was assigned and rebuilds its BaitCommon. The private BaitCommon setter then
 * redraws the labels, panels and sprite and clears the focus, selection and centre text.
 */
using Zenrilin.Model;
using UnityEngine;

public class BaitCommon {
	public int baitNum;
	public BaitType baitType;
	public int amount;
	public int price;
	public MoneyType moneyType;
	public bool newCollected = false;
	public string  baitName;
	public bool shopBait;

	public BaitCommon(Bait bait) {
		baitName = bait.baitName;
		baitNum = bait.baitNum;
		baitType = bait.baitType;
		amount = bait.amount;
		price = bait.sellPrice;
		moneyType = bait.sellMoneyType;
	}

	/// <summary>
	/// Leaves price at 0. This hides PricePanel; PriceObject instead shows the product price.
	/// </summary>
	public BaitCommon(BaitProduct bait) {
		baitName = bait.baitName;
		baitNum = bait.baitNum;
		baitType = bait.BaitType;
		amount = bait.amount;
		shopBait = bait.shopBait;
	}

	public BaitCommon(YardBait bait) {
		baitName = bait.baitName;
		baitNum = bait.baitNum;
		baitType = bait.baitType;
	}

	public BaitCommon(BaitFieldProduct bait) {
		baitName = bait.baitName;
		baitNum = bait.baitNum;
		baitType = bait.baitType;
		amount = bait.ownAmount;
		// Requires baitSale to be set on the source.
		price = bait.baitSale.price;
		moneyType = bait.baitSale.moneyType;
	}
	
	public BaitCommon(BaitCollectionData bait) {
		baitName = bait.baitName;
		baitNum = bait.baitNum;
		baitType = bait.baitType;
	}
}

[AddComponentMenu("Zenrilin/Common/Bait Card")]
public class BaitCard : ListViewItem<BaitCard>
{
	public bool framed = true;
	public GameObject AmountPanel;
	public UILabel Amount;
	public GameObject New;
	public GameObject Focus;
	public GameObject PricePanel;
	public UILabel Price;
	public UISprite PriceType;
	public UISprite spriteBait;
	public GameObject PriceObject;
	public GameObject NepObject;
	public GameObject TuneObject;
	public UILabel priceLabel;

	public GameObject selectedBorder;
	public UILabel baitName;
	public GameObject baitNameSprite;
	public UILabel centerText;

	private BaitCommon baitCommon;
	public BaitCommon BaitCommon
	{
		get
		{
			return this.baitCommon;
		}
		private set {
			bool valid = value != null;
			this.baitCommon = value;
			if (valid) {
				// Commas are stripped from the price text.
				this.Amount.text = value.amount.ToString();
				this.Price.text = value.price.ToString().Replace(",", string.Empty);
			}
			// The amount panel appears only on framed cards with stock. The price panel appears
			// only on framed cards with zero stock and a positive price.
			AmountPanel.SetActive(valid && this.framed && value.amount > 0);
			bool active = valid && this.framed && value.amount == 0 && value.price > 0;
			PricePanel.SetActive(active);
			// The single-product price is shown only for an unowned, non-shop BaitProduct with
			// exactly one product. This check reads baitProduct, which the BaitProduct setter
			// assigns before building BaitCommon.
			if (valid && value.amount == 0 && this.baitProduct != null && this.baitProduct.products.Count == 1 && this.PriceObject != null && !this.baitProduct.shopBait) {
				PriceObject.SetActive(true);
				switch(this.baitProduct.products[0].priceMoneyType) {
					case MoneyType.NEP:
						NepObject.SetActive(true);
						TuneObject.SetActive(false);
						break;
					case MoneyType.TUNE:
						NepObject.SetActive(false);
						TuneObject.SetActive(true);
						break;
				}
				// N0 adds thousands separators that are then removed, so 12345 shows as "12345".
				// Money types other than NEP and TUNE leave both icons as they were.
				this.priceLabel.text = string.Format("{0:N0}", this.baitProduct.products[0].price).Replace(",", string.Empty);
			} else if (this.PriceObject != null) {
				PriceObject.SetActive(false);
			}
			if (active && this.PriceType != null)
				this.PriceType.spriteName = SpriteName.MoneyTypeIcon(value.moneyType);
			
			if(this.baitCommon != null)
				this.spriteBait.spriteName = SpriteName.SmallBaitCard(this.baitCommon);

			if (this.baitName != null) {
				this.baitName.text = valid ? this.baitCommon.baitName : null;
				this.baitName.gameObject.SetActive(this.framed);
				if (this.baitNameSprite != null) this.baitNameSprite.SetActive(this.framed);
			}

			// Every new bait resets focus, selection and centre text, so a reused list item
			// carries no stale state.
			this.Focused = false;
			this.Selected = false;
			this.Text = null;
		}
	}

	/// <summary>
	/// Updates only the amount label. baitCommon must already be set.
	/// </summary>
	public void Refresh ()
	{
		this.Amount.text = this.baitCommon.amount.ToString();
	}


	private Bait bait;
	public Bait Bait
	{
		get
		{
			return bait;
		}
		set
		{
			bait = value;
			this.BaitCommon = value == null ? null : new BaitCommon (value);
		}
	}

	private BaitProduct baitProduct;
	public BaitProduct BaitProduct
	{
		get
		{
			return baitProduct;
		}
		set
		{
			baitProduct = value;
			this.BaitCommon = value == null ? null : new BaitCommon (value);
		}
	}

	private YardBait yardBait;
	public YardBait YardBait
	{
		get
		{
			return yardBait;
		}
		set
		{
			yardBait = value;
			this.BaitCommon = value == null ? null : new BaitCommon (value);
		}
	}

	private BaitFieldProduct baitFieldProduct;
	public BaitFieldProduct BaitFieldProduct
	{
		get
		{
			return baitFieldProduct;
		}
		set
		{
			baitFieldProduct = value;
			this.BaitCommon = value == null ? null : new BaitCommon (value);
		}
	}

	private BaitCollectionData baitCollectionData;
	public BaitCollectionData BaitCollectionData
	{
		get
		{
			return baitCollectionData;
		}
		set
		{
			baitCollectionData = value;
			this.BaitCommon = value == null ? null : new BaitCommon (value);
		}
	}

	private bool selected;
	public bool Selected
	{
		get
		{
			return this.selected;
		}

		set
		{
			this.selected = value;
			if (this.selectedBorder != null)
				this.selectedBorder.SetActive(this.selected);
		}
	}

	public string Text
	{
		get
		{
			return this.centerText != null ? this.centerText.text : null;
		}
		set
		{
			if (this.centerText != null)
			{
				this.centerText.text = value;
				// Empty or null text hides the label object.
				this.centerText.gameObject.SetActive(!string.IsNullOrEmpty(value));
			}
		}
	}

	private bool focused;
	public bool Focused
	{
		get
		{
			return this.focused;
		}
		set
		{
			this.focused = value;
			if (this.Focus != null)
				this.Focus.SetActive(this.focused);
		}
	}

}
