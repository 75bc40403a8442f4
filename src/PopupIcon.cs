/*
 * Sets an NGUI sprite to a currency or reward icon. SetValue maps a MoneyType to a sprite name and
 * leaves the sprite unchanged for types it does not list. SetIconType looks up an alias in a fixed
 * table and also sets the sprite's local scale to that entry's size. Only SetIconType changes the
 * scale.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;

public class PopupIcon : MonoBehaviour
{
	public UISprite moneySprite;
	public MoneyType moneyType;
	[HideInInspector]
	public bool displayLabel = true;
	
	[HideInInspector]
	public int index = 0;
	
	public class PopupIconSprite {
		public string alias;
		public string name;
		public Vector2 size;
	}
	
	/// <summary>
	/// Aliases are stored in lowercase because SetIconType lowercases its input first, so "Essence"
	/// matches "essence". The size becomes the x and y scale, with z set to 1.
	/// </summary>
	private List<PopupIconSprite> popupIconSpriteList = new List<PopupIconSprite>() {
		new PopupIconSprite {alias = "nep", name="icon_nep", size = new Vector2(24.9f, 33f)},
		new PopupIconSprite {alias = "essence", name="icon_essence", size = new Vector2(31.1f, 34f)},
		new PopupIconSprite {alias = "tune", name="icon_tune", size = new Vector2(29f, 29.5f)},
		new PopupIconSprite {alias = "gacha", name="icon_gacha", size = new Vector2(29.7f, 32.5f)},
		new PopupIconSprite {alias = "r1", name="icon_card_s_star_1", size = new Vector2(30f, 30f)},
		new PopupIconSprite {alias = "r2", name="icon_card_s_star_2", size = new Vector2(30f, 30f)},
		new PopupIconSprite {alias = "r3", name="icon_card_s_star_3", size = new Vector2(30f, 30f)},
		new PopupIconSprite {alias = "r4", name="icon_card_s_star_4", size = new Vector2(30f, 30f)},
		new PopupIconSprite {alias = "r5", name="icon_card_s_star_5", size = new Vector2(30f, 30f)},
		new PopupIconSprite {alias = "bait", name="icon_bart", size = new Vector2(30f, 30f)}, 
	};
	
	public void SetValue(MoneyType type, int value)
	{
		InitializeSprite(type);
	}

	private void InitializeSprite(MoneyType type)
	{
		string name = null;
		Vector2 size = new Vector2(40f, 40f);
		
		switch (type)
		{
		case MoneyType.TUNE: 
			name = "icon_tune"; 
			break;
		case MoneyType.ESSENCE: 
			name = "icon_essence"; 
			break;
		case MoneyType.GATCHAR_POINT: 
			name = "icon_gacha"; 
			break;
		}

		// A type without a case keeps whatever sprite was set before.
		if (!string.IsNullOrEmpty(name))
		{
			moneySprite.spriteName = name;
		}
	}
	
	public Vector3 spriteScale
	{
		get {
			return moneySprite.transform.localScale;
		}
	}
	
	public void SetIconType(string type) {
		// A null type throws here.
		type = type.ToLower();
		PopupIconSprite value = popupIconSpriteList.Find(p => {return p.alias == type;});
		
		if (value != null) {
			moneySprite.spriteName = value.name;
			moneySprite.transform.localScale = new Vector3(value.size.x, value.size.y, 1);
		} else {
			// An unknown alias clears the sprite but leaves the scale as it was.
			moneySprite.spriteName = string.Empty;
		}
	}
}
