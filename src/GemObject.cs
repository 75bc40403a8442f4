/*
 * Backs one grid cell that shows either a gem or an empty equipment slot. SetGem stores the gem
 * and, with displayFrame set, shows its level and an amount worked out as amount plus deltaAmount.
 * SetSlot clears the gem and shows a slot sprite instead. Temporary changes are written to the
 * Gem's deltaAmount, and every change refreshes both the label and the colour so the two stay in
 * step.
 */
using UnityEngine;
using System;
using Zenrilin.Model;

public class GemObject : MonoBehaviour {

	//Prefab config
	public UISprite gemSprite;
	public UILabel amountLabel;
	public GameObject levelObject;
	public UILabel levelLabel;

	//Delegates
	public System.Action<GemObject> OnClick;

	//Model
	[HideInInspector]
	public GemObject Parent { get; set; }
	[HideInInspector]
	public int upgradeSlotIndex = -1;

	private bool displayFrame;
	/// <summary>
	/// Filters clear this to grey the cell; the change shows only on the next RefreshColor call.
	/// </summary>
	[HideInInspector]
	public bool IsEnabled = true;

	// data
	public Gem Gem {
		get;
		set;
	}
	public Zenrilin.Model.Inventory.InventoryGemSummary InventoryGemSummary {
		get;
		set;
	}

	//View func.
	public void SetGem(Gem gem, bool displayFrame) {
		this.Gem = gem;
		this.displayFrame = displayFrame;
		if (displayFrame) {
			levelLabel.text = gem.gemLevel.ToString();
		}
		RefreshAmount();
		RefreshColor();
		
		levelObject.SetActive(displayFrame);
		
		gemSprite.spriteName = SpriteName.GetGemIconSpriteName(gem);
	}

	public void SetSlot(GemSlotType slotType, bool locked) {
		Gem = null;

		if (amountLabel != null) {
			amountLabel.gameObject.SetActive(false);
		}
		
		levelObject.SetActive(false);
		
		RefreshColor();
		
		gemSprite.spriteName = GetSlotSpriteName(slotType, locked);
	}

	/// <summary>
	/// SetTemporaryAmount replaces the delta, TemporaryDeltaAmount adds to it and RestoreAmount
	/// sets it to 0. E.g. a delta of -1 followed by adding +1 shows the stored amount again.
	/// </summary>
	public void SetTemporaryAmount(int amountDelta) {
		Gem.deltaAmount = amountDelta;
		RefreshAmount();
		RefreshColor();
	}
	
	public void TemporaryDeltaAmount(int amountDelta) {
		Gem.deltaAmount += amountDelta;
		RefreshAmount();
		RefreshColor();
	}

	public void RestoreAmount() {
		Gem.deltaAmount = 0;
		RefreshAmount();
		RefreshColor();
	}
	
	private void RefreshAmount() {
		if (amountLabel == null) {
			return;
		}
		
		amountLabel.gameObject.SetActive(displayFrame);
		
		if (displayFrame) {
			int displayAmount = Gem.amount + Gem.deltaAmount;
			amountLabel.text = displayAmount.ToString();
		}
	}

	/// <summary>
	/// Greys the cell when it is disabled, or when a framed cell with an amount label shows a total
	/// of zero or less, e.g. amount 1 with delta -1. Cells without a label or frame are greyed only
	/// through IsEnabled.
	/// </summary>
	public void RefreshColor() {
		if (!IsEnabled || (amountLabel != null && displayFrame && Gem != null && Gem.amount + Gem.deltaAmount <= 0)) {
			gemSprite.color = Color.gray;
		}
		else {
			gemSprite.color = Color.white;
		}
	}

	public void InsertGem(Zenrilin.Model.Gem gem) {
	}

	public void RemoveGem() {

	}

	/// <summary>
	/// Locked slots use one sprite for HP_ATK, one for CRIT and a shared one for the rest. Unlocked
	/// slots each get their own sprite, except NONE, which uses the locked shared sprite. A value
	/// not listed returns null.
	/// </summary>
	private string GetSlotSpriteName(GemSlotType slotType, bool locked) {
		
		string SPRITE_NAME = null;
		
		if (locked) {
			switch (slotType) {
			case GemSlotType.HP_ATK:
				SPRITE_NAME = "gem_inactive_1";
				break;
				
			case GemSlotType.CRIT:
				SPRITE_NAME = "gem_inactive_2";
				break;
				
			case GemSlotType.NONE:
			case GemSlotType.SKILL1:
			case GemSlotType.SKILL2:
			case GemSlotType.SKILL3:
			case GemSlotType.SKILL4:
				SPRITE_NAME = "gem_inactive_3";
				break;
			}
		}
		else {
			switch (slotType) {
			case GemSlotType.HP_ATK:
				SPRITE_NAME = "gem_slot_1";
				break;
				
			case GemSlotType.CRIT:
				SPRITE_NAME = "gem_slot_2";
				break;
				
			case GemSlotType.SKILL1:
				SPRITE_NAME = "gem_slot_4";
				break;
				
			case GemSlotType.SKILL2:
				SPRITE_NAME = "gem_slot_3";
				break;
				
			case GemSlotType.SKILL3:
				SPRITE_NAME = "gem_slot_5";
				break;
				
			case GemSlotType.SKILL4:
				SPRITE_NAME = "gem_slot_6";
				break;
				
			case GemSlotType.NONE:
				SPRITE_NAME = "gem_inactive_3";
				break;
			}
		}
		
		return SPRITE_NAME;
	}

	private void OnClickGem() {
		if (OnClick != null) {
			OnClick(this);
		}
	}
	
	public class GemDisplayOption {
	}
}
