/*
 * Shop entry for one product. Setting NepSales fills the price label by currency, the amount
 * label, an icon chosen by Index from a static sprite table, and a bonus label with an event tag
 * shown only for a positive bonus. Index must be set before NepSales, because the setter reads it
 * and an Index outside 0–5 throws KeyNotFoundException. Start points the UIButtonMessage at this
 * object, and OnClickButton passes the item to ClickAction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenrilin.Model;

public class NepListItem : MonoBehaviour {


	public class NepSprite
	{
		public NepIconType Type {get; set;}
		public string SpriteName {get;set;}
		public Vector3 Position {get;set;}
		public Vector3 Sacle {get;set;}
	}

	/// <summary>
	/// Icon sprite, offset and scale for each list position, keyed by Index 0 to 5.
	/// </summary>
	static Dictionary<int ,NepSprite> nepSprites = new Dictionary<int, NepSprite>() {
				{0,new NepSprite{SpriteName = "ui_shop_nep1", Position = new Vector3(0, -5f, 0), Sacle = new Vector3(74f, 80f, 1f)}},
				{1,new NepSprite{SpriteName = "ui_shop_nep2", Position = new Vector3(0, -10f, 0), Sacle = new Vector3(105f, 84f, 1f)}},
				{2,new NepSprite{SpriteName = "ui_shop_nep3", Position = new Vector3(0, -5, 0), Sacle = new Vector3(172f, 90f, 1f)}},
				{3,new NepSprite{SpriteName = "ui_shop_nep4", Position = new Vector3(0, -5f, 0), Sacle = new Vector3(186f, 94f, 1f)}},
				{4,new NepSprite{SpriteName = "ui_shop_nep5", Position = new Vector3(0, -18f, 0), Sacle = new Vector3(182f, 135f, 1f)}},
				{5,new NepSprite{SpriteName = "ui_shop_nep6", Position = new Vector3(0, -18f, 0), Sacle = new Vector3(266f, 140f, 1f)}}
				};

	public GameObject eventTag;
	public UILabel bonusAmountLabel;

	#region Field
	Product nepSales;
	#endregion

	#region Property

    public int Index {get;set;}

	public Product NepSales{
		get{return nepSales;}
		set{
			nepSales = value;
			if(nepSales != null)
			{
                // Child widgets are found by name, so the prefab must have children named
                // LabelPrice, LabelAmount and SpriteIcon.
                UILabel label = transform.FindChild("LabelPrice").GetComponent<UILabel>();
                if (label != null)
                {
                    // DOLLOR prices keep up to two decimals (4.5 shows as $4.5); WON prices are
                    // written after their sign with no decimals; any other type leaves the label
                    // unchanged.
                    if (nepSales.priceMoneyType == MoneyType.DOLLOR)
                        label.text = string.Format("${0:0.##}", nepSales.price);
                    else if (nepSales.priceMoneyType == MoneyType.WON)
                        label.text = string.Format("￥{0:0}", nepSales.price);
                }
                label = transform.FindChild("LabelAmount").GetComponent<UILabel>();
                if(label != null)
                    label.text = string.Format(Localization.instance.Get("SHOP_NEP_COUNT"), nepSales.moneyAmount);

                UISprite icon = transform.FindChild("SpriteIcon").GetComponent<UISprite>();

                if (icon != null)
				{
					NepIconType type = NepIconType.SPRITE1;

					icon.spriteName = nepSprites[Index].SpriteName;
                    icon.transform.localPosition = nepSprites[Index].Position;
                    icon.transform.localScale = nepSprites[Index].Sacle;
                }

				// A bonus of 10 shows +10 with the event tag; a bonus of 0 still writes +0 but
				// hides the tag.
				bonusAmountLabel.text = string.Format("+{0}",nepSales.bonusAmount);
                eventTag.SetActive(nepSales.bonusAmount > 0);
			}
		}
	}

	public Action<NepListItem> ClickAction;

	#endregion


	void Start()
	{
		UIButtonMessage buttonMessage = GetComponent<UIButtonMessage>();
		if(buttonMessage != null)
		{
			// Points the button's message at this object, so clicks reach OnClickButton here.
			buttonMessage.target = gameObject;
		}


	}

	void Update ()
	{
		
	}

	void Awake()
	{
	}

	public void OnClickButton()
	{
		if (ClickAction != null)
			ClickAction(this);
	}
}
