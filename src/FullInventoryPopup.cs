/*
 * Shows the inventory-full popup. The first Show overload picks localization keys for the message
 * and OK button by inventory type and fills the count label. It hides the extend button for gem
 * inventories, or when the player already has 300 or more slots, and then opens the base popup
 * with OK_CANCEL. The second overload widens the count background, writes the monster and other
 * counts side by side, calls the first overload, and then reveals the go-to-monster-inventory
 * button. The extend handler checks for 50 NEP and sends the player to the charge popup when
 * short.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

public class FullInventoryPopup : CommonPopup
{
	public UIImageButton extendInventoryButton;
	public UILabel inventoryCountLabel;
	public AudioClip sound;
	public GameObject GoToMonsterInventoryButton;
	public GameObject countBg;
	
	private void Awake()
	{
		// Only the z component changes, to -80; x and y keep their scene values.
		Vector3 pos = transform.localPosition;
		pos.z = -80;
		transform.localPosition = pos;
	}

	private void OnClickGoToMonsterInventory()
	{
		SceneManager manager = SceneManager.Instance;
		if (manager == null)
			return;

		manager.GoToScene("inventory");
	}

	private void OnClickExtend()
	{
		SceneManager manager = SceneManager.Instance;
		if (manager == null)
			return;

		Player player = SessionUtil.FindPlayer();
		if (player == null)
			return;

		// A player with fewer than 50 NEP gets the charge popup instead, and this popup stays
		// open.
		if (player.HasMoney(MoneyType.NEP, 50) == false)
		{
			manager.PopupChargeMoney(MoneyType.NEP);
			return;
		}

		// The popup closes before the extension request returns; the callback only plays the
		// sound, and only when the result flag is true.
		Hide();
		manager.InventoryData.ExtendInventory((r) =>
		{
			if (r && sound != null) NGUITools.PlaySound(sound);
		});
	}

	/// <summary>
	/// 메시지, 버튼타입
	/// </summary>
	public void Show(InventoryType inventoryType, CommonPopup.ButtonType buttonType, string message, int count, int max, Action okAction = null)
	{
		// ALERT_INVENTORY_FULL_POPUP ALERT_GEM_INVENTORY_FULL_POPUP
		if (MessageLocalize != null)
		{
			switch (inventoryType)
			{
				case InventoryType.MONSTER:
					MessageLocalize.key = "ALERT_INVENTORY_FULL_POPUP";
					OkButton.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Localize("ALERT_INVENTORY_FULL_GO");
					break;
				case InventoryType.GEM:
					MessageLocalize.key = "ALERT_GEM_INVENTORY_FULL_POPUP";
					OkButton.transform.FindChild("Label").GetComponent<UILocalize>().key = "ALERT_GEM_INVENTORY_FULL_GO";
					break;
				case InventoryType.MONSTER_GEM:
					MessageLocalize.key = "ALERT_GEM_AND_MONSTER_INVENTORY_FULL_POPUP";
					OkButton.transform.FindChild("Label").GetComponent<UILocalize>().key = "ALERT_GEM_INVENTORY_FULL_GO";
					break;
			}
		}

		// MONSTER_GEM leaves the label untouched, so the combined text written by the other
		// overload survives this call.
		if (inventoryCountLabel != null && inventoryType != InventoryType.MONSTER_GEM)
		{
			inventoryCountLabel.text = string.Format("{0} [dddddd]/ {1}", count, max);
		}

		Player player = SessionUtil.FindPlayer();
		// For example, a player with 300 slots sees no extend button even for a monster inventory;
		// nothing in this class turns the button back on, so it stays hidden on later shows.
		if (inventoryType == InventoryType.GEM || (player != null && player.inventorySlot >= 300))
		{
			this.extendInventoryButton.gameObject.SetActive(false);
		}

		Show(CommonPopup.ButtonType.OK_CANCEL, message, okAction);
	}

	public void Show(InventoryType inventoryType, CommonPopup.ButtonType buttonType, string message, int count, int max, int monsterInvenCount, int monsterInvenMax, Action okAction = null)
	{
		// Scales the background to 420 by 60 to hold two count pairs, e.g. monsters 30 / 40
		// followed by 12 / 20, with each first number colored.
		countBg.transform.localScale = new Vector3(420, 60, 1);
		inventoryCountLabel.text = string.Format("[ea361a]{0} [dddddd]/ {1}   ", monsterInvenCount, monsterInvenMax) +
			string.Format("[ea361a]{0} [dddddd]/ {1}", count, max);
		// Runs after the label is set: with MONSTER_GEM the main overload keeps this text, while
		// other types overwrite it with count and max alone.
		Show(inventoryType, buttonType, message, count, max, okAction);
		// Only this overload activates the go-to-monster-inventory button.
		GoToMonsterInventoryButton.SetActive(true);
	}
}
