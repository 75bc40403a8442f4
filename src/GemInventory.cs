/*
 * Shows the player's gem stock as a grid of cells, one per summary entry plus filler empty slots,
 * and keeps selection, sorting, filtering and selling in step with it. Initialize builds the cells
 * through RefreshInventory and then applies the display mode. OnSyncInventoryData destroys the
 * cells and builds them again after an inventory change. A single select border moves under the
 * clicked cell and is parked back on the grid before any rebuild. Selection is reported through
 * OnSelectInventoryGem with an upgrade status, and selling goes through confirmation popups into
 * an API request whose completion reads counts kept in fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

public class GemInventory : MonoBehaviour {

	//GameObject
	//
	//   ㄴgemGrid
	//       ㄴGemObject
	//       ㄴGemObject
	//
	//   ㄴgemExtendButton

	// prefabs
	public UIDraggablePanel dragPanel;
	public UIZenrilinGrid grid;
	public GameObject gemPrefab;
	public GameObject emptySlot;
	public GameObject extendInventoryButton;
	public GameObject gemSelectBorder;

	public GemStatus gemStatus;
	/// <summary>
	/// Raised after a selection with the picked cell, a flag that is always true here, and the
	/// upgrade status worked out in OnClickGem.
	/// </summary>
	public System.Action<GemObject, bool, GemInventoryButton.UpgradeButtonStatus> OnSelectInventoryGem;
	public SellGemPopup sellGemPopup;
	public AudioClip gemSelectSound;

	// sort
	[HideInInspector]
	private GemPanel.GemSortMode sortMode;
	private bool firstReposition = true;

	// display mode
	[HideInInspector]
	private GemPanel.GemPanelDisplayMode displayMode;

	// selected data
	[HideInInspector]
	private GemObject selectedGemObject;
	/// <summary>
	/// Head of the latest Sort order, or null when there are no gem cells; RefreshInventory selects
	/// it automatically.
	/// </summary>
	[HideInInspector]
	private GemObject firstGemObject;

	/// <summary>
	/// Kept from SellGem so that OnCompleteSellGem, which runs after the request returns, can
	/// report how many gems were sent and the tune amount capped at the room that was left.
	/// </summary>
	private int sellGemCount;
	private int sellGemAmount;

	/// <summary>
	/// Re-sorts the existing cells without rebuilding them, then lays the grid out again with the
	/// caller's spring choice.
	/// </summary>
	public void ChangeSort(GemPanel.GemSortMode mode, bool spring = true) {
		sortMode = mode;
		Sort ();
		grid.welvonor_SpringReposition = spring;
		grid.Reposition ();
	}

	/// <summary>
	/// Switches the grid between layouts and filters. GEM_DETAIL uses 7 cells per line and undoes
	/// temporary amounts and hidden cells. UPGRADE uses 5 per line and keeps only cells of the
	/// selected gem's level, or of targetGem's level when nothing is selected. EQUIP uses 5 per
	/// line, greys skill gems the monster has no slot for and hides empty slots. Any other mode
	/// only resets the scroll and the layout.
	/// </summary>
	public void ChangeDisplayMode(GemPanel.GemPanelDisplayMode mode, Monster targetMonster = null, Gem targetGem= null, bool first = false)  {
		displayMode = mode;

		if (displayMode == GemPanel.GemPanelDisplayMode.GEM_DETAIL) {
			grid.maxPerLine = 7;
			
			RestoreAllAmount();
			RestoreFilter();
		}
		else if (displayMode == GemPanel.GemPanelDisplayMode.UPGRADE) {
			grid.maxPerLine = 5;
			
			if (selectedGemObject != null) {
				// The selected stack is shown with one less, e.g. a stack of 6 reads 5.
				TemporaryAmount(selectedGemObject, -1);
				ApplyFilterByGemLevel(selectedGemObject.Gem.gemLevel);
			}
			else if (targetGem != null) {
				ApplyFilterByGemLevel(targetGem.gemLevel);
			}
		}
		else if (displayMode == GemPanel.GemPanelDisplayMode.EQUIP) {
			grid.maxPerLine = 5;
			
			RestoreAllAmount();
			
			if (targetMonster != null) {
				ApplyFilterByMonster(targetMonster);
			}
			
			HideEmptySlots();
		}

		// Scrolls back to the start, with the panel's spring turned off first. Moving by the
		// negative of the panel's local position brings it to the origin, e.g. a panel at (0,240)
		// moves by (0,-240).
		dragPanel.DisableSpring ();
		dragPanel.MoveRelative (-dragPanel.transform.localPosition);
		grid.welvonor_SpringReposition = false;
		grid.Reposition ();
	}

	private void TemporaryAmount(GemObject gem, int deltaAmount) {
		gem.SetTemporaryAmount(deltaAmount);
	}
	
	private void RestoreAllAmount() {
		GemObject[] gems = grid.GetComponentsInChildren<GemObject>(true);
		foreach (GemObject gem in gems) {
			gem.RestoreAmount();
		}
	}

	private void ResetPanelPositionToSelectedGem() {
		if (selectedGemObject == null) {
			return;
		}
	}

	/// <summary>
	/// Greys skill gems whose slotType the monster lacks rather than hiding them. Every other gem
	/// cell is re-enabled, which clears a filter left from an earlier monster. Cells without a Gem,
	/// such as empty slots, are left untouched.
	/// </summary>
	private void ApplyFilterByMonster(Monster monster) {
		for (int childIndex = 0; childIndex < grid.transform.childCount; childIndex++) {
			GameObject child = grid.transform.GetChild(childIndex).gameObject;
			
			GemObject gemObject = child.GetComponent<GemObject>();
			if (gemObject != null && gemObject.Gem != null) {
				if (gemObject.Gem.IsSkillGem) {
					if (!monster.HasSkillSlot(gemObject.Gem.slotType)) {
						gemObject.IsEnabled = false;
					}
					else {
						gemObject.IsEnabled = true;
					}
				}
				else {
					gemObject.IsEnabled = true;
				}
				
				gemObject.RefreshColor();
			}
		}
	}
	
	/// <summary>
	/// Hides every child that is not a gem cell of this level, empty slots included, and hides the
	/// extend button too. E.g. level 4 leaves only the level-4 cells visible.
	/// </summary>
	private void ApplyFilterByGemLevel(int level) {
		for (int childIndex = 0; childIndex < grid.transform.childCount; childIndex++) {
			GameObject child = grid.transform.GetChild(childIndex).gameObject;
			
			GemObject gemObject = child.GetComponent<GemObject>();
			if (gemObject != null && gemObject.Gem != null && gemObject.Gem.gemLevel == level) {
				child.SetActive(true);
			}
			else {
				child.SetActive(false);
			}
		}
		
		extendInventoryButton.SetActive(false);
	}
	
	/// <summary>
	/// Finds filler cells only by the name yEmptySlot, which DrawEmptySlots gives them. All other
	/// children are shown, which undoes a level filter.
	/// </summary>
	private void HideEmptySlots() {
		for (int childIndex = 0; childIndex < grid.transform.childCount; childIndex++) {
			GameObject child = grid.transform.GetChild(childIndex).gameObject;
			if (child.name == "yEmptySlot") {
				child.SetActive(false);
			}
			else {
				child.SetActive(true);
			}
		}
		
		extendInventoryButton.SetActive(false);
	}
	
	/// <summary>
	/// Shows every child again. The extend button is shown only while the player has fewer than 100
	/// slots; when no player is found, the button is left as it was.
	/// </summary>
	private void RestoreFilter() {
		for (int childIndex = 0; childIndex < grid.transform.childCount; childIndex++) {
			GameObject child = grid.transform.GetChild(childIndex).gameObject;
			child.SetActive(true);
		}

		Player player = SessionUtil.FindPlayer();
		if (player == null) {
			return;
		}

		extendInventoryButton.SetActive(player.gemInventorySlot < 100);
	}

	/// <summary>
	/// Stores the sort and display modes before building, so RefreshInventory sorts and
	/// auto-selects with them.
	/// </summary>
	public void Initialize(GemPanel.GemSortMode sort, GemPanel.GemPanelDisplayMode display, Monster monster) {

		gemSelectBorder.SetActive(false);
		sortMode = sort;
		displayMode = display;
		// The cells are built first, so the display mode's filters then apply to them.
		RefreshInventory ();
		ChangeDisplayMode (display, monster, first:true);
	}

	/// <summary>
	/// Destroys every gem cell and empty slot but keeps other grid children. The border is parked
	/// first because it may sit under a selected gem cell and would be destroyed along with it.
	/// Targets are gathered before any is destroyed, because DestroyImmediate removes a child at
	/// once and would shift the indexes the loop walks.
	/// </summary>
	private void ClearInventory() {

		ParkingSelectBorder();
		
		List<GameObject> removeTargets = new List<GameObject>();
		
		for (int childIndex = 0; childIndex < grid.transform.childCount; childIndex++) {
			GameObject child = grid.transform.GetChild(childIndex).gameObject;
			GemObject gemObject = child.GetComponent<GemObject>();
			
			if (gemObject != null) {
				removeTargets.Add(child); 
			}
			else if (child.name == "yEmptySlot") {
				removeTargets.Add(child);
			}
		}

		removeTargets.ForEach((obj) => {
			DestroyImmediate(obj);
		});
	}

	public GemObject GetSelectedGem() {
		return selectedGemObject;
	}

	/// <summary>
	/// Adds only the slots that are still missing, because DrawEmptySlots counts the existing ones
	/// first.
	/// </summary>
	public void OnCompleteExtendInventory() {
		DrawEmptySlots();
		grid.welvonor_SpringReposition = false;
		grid.Reposition ();
	}

	/// <summary>
	/// Adds one cell per summary entry on top of any cells already present and skips entries with
	/// no baseGem. OnSyncInventoryData clears the grid before calling it. When no player is found
	/// it returns before building anything.
	/// </summary>
	private void RefreshInventory() {

		ParkingSelectBorder();

		Player player = SessionUtil.FindPlayer();
		if (player == null) {
			return;
		}

		if (InventoryData.Inventory != null && InventoryData.Inventory.playerGems != null && InventoryData.Inventory.playerGems.Count > 0) {

			foreach (var entry in InventoryData.Inventory.inventoryGemSummaryObject) {
				if (entry.Value.baseGem == null) {
					continue;
				}

				GameObject g = NGUITools.AddChild(grid.gameObject, gemPrefab);
				Vector3 pos = g.transform.localPosition;
				pos.z = -10f;
				g.transform.localPosition = pos;
				g.name = "new";

				GemObject gemObject = g.GetComponent<GemObject>();
				// The summary's amount is copied into baseGem and its delta is zeroed, so the cell
				// starts with no temporary change.
				entry.Value.baseGem.amount = entry.Value.amount;
				entry.Value.baseGem.deltaAmount = 0;
				gemObject.SetGem(entry.Value.baseGem, true);
				gemObject.OnClick = (clicked) => OnClickGem(clicked);
				gemObject.InventoryGemSummary = entry.Value;
			}
		}
		
		DrawEmptySlots();
		Sort ();

		// Selects the first sorted cell without sound, but only when nothing is selected and the
		// mode is not UPGRADE. OnClickGem still skips it when its displayed amount is zero or
		// less.
		if (selectedGemObject == null && firstGemObject != null) {
			if (displayMode != GemPanel.GemPanelDisplayMode.UPGRADE) {
				OnClickGem(firstGemObject, false);
			}
		}
		
		if (firstReposition) {
			firstReposition = false;
			grid.welvonor_SpringReposition = false;
		}
		else {
			grid.welvonor_SpringReposition = true;
		}

		grid.welvonor_SpringReposition = false;
		grid.Reposition();
	}

	/// <summary>
	/// Sorts all gem cells, hidden ones included, by the current mode and records the head as
	/// firstGemObject. Each cell is renamed by its position, e.g. the fourth becomes 03-gem.
	/// </summary>
	private void Sort() {
		GemObject[] targets = grid.GetComponentsInChildren<GemObject>(true);

		if (sortMode == GemPanel.GemSortMode.GEM_LEVEL) {
			Array.Sort(targets, inventoryGemComparisonLevel);
		}
		else {
			Array.Sort(targets, inventoryGemComparisonType);
		}
		
		firstGemObject = targets.Length > 0 ? targets[0] : null;
		
		for (int i = 0; i < targets.Length; i++) {
			string name = string.Format("{0:00}-gem", i);
			targets[i].gameObject.name = name;
		}
	}

	/// <summary>
	/// Orders by level from high to low, then by slot and kind ascending, then by larger amount
	/// first; cells without a Gem go last. E.g. a level 5 gem comes before a level 3 gem whatever
	/// their slots.
	/// </summary>
	private int inventoryGemComparisonLevel(GemObject x, GemObject y) {
		if (x.Gem == null) {
			if (y.Gem == null) {
				return 0;
			}
			return 1;
		}
		
		if (y.Gem == null) {
			if (x.Gem == null) {
				return 0;
			}
			return -1;
		}
		
		if (x.Gem.gemLevel != y.Gem.gemLevel) {
			return x.Gem.gemLevel.CompareTo(y.Gem.gemLevel) * -1;
		}
		
		if (x.Gem.gemSlot != y.Gem.gemSlot) {
			return x.Gem.gemSlot.CompareTo(y.Gem.gemSlot);
		}
		
		if (x.Gem.gemKind != y.Gem.gemKind) {
			return x.Gem.gemKind.CompareTo(y.Gem.gemKind);
		}
		
		return -x.Gem.amount.CompareTo(y.Gem.amount);
	}

	/// <summary>
	/// Uses the same keys as the level order, but slot and kind come first. Gems therefore group by
	/// type, and within a type the highest level leads.
	/// </summary>
	private int inventoryGemComparisonType(GemObject x, GemObject y) {
		if (x.Gem == null) {
			if (y.Gem == null) {
				return 0;
			}
			return 1;
		}
		
		if (y.Gem == null) {
			if (x.Gem == null) {
				return 0;
			}
			return -1;
		}
		
		if (x.Gem.gemSlot != y.Gem.gemSlot) {
			return x.Gem.gemSlot.CompareTo(y.Gem.gemSlot);
		}
		
		if (x.Gem.gemKind != y.Gem.gemKind) {
			return x.Gem.gemKind.CompareTo(y.Gem.gemKind);
		}

		if (x.Gem.gemLevel != y.Gem.gemLevel) {
			return x.Gem.gemLevel.CompareTo(y.Gem.gemLevel) * -1;
		}

		return -x.Gem.amount.CompareTo(y.Gem.amount);
	}

	/// <summary>
	/// Moves the border back under the grid and hides it, so it is no longer the child of a cell
	/// that may be destroyed or hidden.
	/// </summary>
	public void ParkingSelectBorder() {
		gemSelectBorder.transform.parent = grid.transform;
		gemSelectBorder.transform.localPosition = Vector3.zero;
		gemSelectBorder.SetActive(false);
	}

	/// <summary>
	/// Selects a cell, moves the border onto it and reports it. Null cells and cells whose
	/// displayed amount is zero or less are ignored. Clicking the current selection again is
	/// ignored only in GEM_DETAIL; in other modes it is reported again.
	/// </summary>
	private void OnClickGem(GemObject gemObject, bool playSound = true) {

		if (gemObject == null) {
			return;
		}
		
		if (gemObject.Gem.DisplayAmount <= 0) {
			return;
		}
		
		if (selectedGemObject == gemObject && displayMode == GemPanel.GemPanelDisplayMode.GEM_DETAIL) {
			return;
		}
		
		selectedGemObject = gemObject;
		
		gemSelectBorder.transform.parent = selectedGemObject.transform;
		gemSelectBorder.transform.localPosition = Vector3.zero;
		gemSelectBorder.SetActive(true);
		
		if (gemObject != null && gemSelectSound != null && playSound) {
			NGUITools.PlaySound(gemSelectSound);
		}
		
		if (gemObject != null && OnSelectInventoryGem != null) {

			int gemAmount = 0;
			// The stock count is looked up with the gem's level as the dictionary key, not its
			// number. A missing key leaves 0.
			if (InventoryData.Inventory.inventoryGemSummaryObject != null && InventoryData.Inventory.inventoryGemSummaryObject.ContainsKey (gemObject.Gem.gemLevel)) {
				gemAmount = InventoryData.Inventory.inventoryGemSummaryObject[gemObject.Gem.gemLevel].amount;
			}

			// Level 8 or above gives MAX_LEVEL whatever the stock; otherwise a stock below 5 gives
			// NO_MATERIAL_GEMS. E.g. level 3 with 4 in stock gives NO_MATERIAL_GEMS, and with 5 it
			// gives OK.
			GemInventoryButton.UpgradeButtonStatus upgradeStatus = GemInventoryButton.UpgradeButtonStatus.OK;
			if (gemObject.Gem.gemLevel >= 8) {
				upgradeStatus = GemInventoryButton.UpgradeButtonStatus.MAX_LEVEL;
			}
			else if (gemAmount < 5) {
				upgradeStatus = GemInventoryButton.UpgradeButtonStatus.NO_MATERIAL_GEMS;
			}

			OnSelectInventoryGem(gemObject, true, upgradeStatus);
		}
	}

	/// <summary>
	/// A single gem is confirmed with a plain popup and sold unconfirmed, so SellGem can still ask
	/// about the tune cap. A larger stack goes through sellGemPopup and is sold with confirmed set,
	/// which skips that check.
	/// </summary>
	public void OnClickSell() {
		
		if (selectedGemObject == null) {
			return;
		}

		Zenrilin.Model.Inventory.InventoryGemSummary summary = selectedGemObject.InventoryGemSummary;

		if (summary.baseGem.amount <= 0) {
			return;
		}

		if (summary.baseGem.amount == 1) {
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("GEM_SELL_CONFIRM"), 50),
			                                                   () => {
				SellGem(summary.baseGem.gemNum, summary.baseGem.gemLevel, 1);
			}, null);
		}
		else {
			sellGemPopup.Show(summary.baseGem, (count) => {
				SellGem(summary.baseGem.gemNum, summary.baseGem.gemLevel, sellGemPopup.Count, true);
			});
		}
	}

	/// <summary>
	/// Sells gems for 50 tune each. Unless confirmed, a sale beyond the player's free room opens a
	/// popup whose OK calls back with confirmed set. E.g. 3 gems give 150; with maxTune 1000 and
	/// tune 900 the room is 100, so the popup shows, and after OK sellGemAmount is min(150, 100) =
	/// 100.
	/// </summary>
	private void SellGem(int gemNo, int gemLevel, int amount, bool confirmed = false) {

		Player player = SessionUtil.FindPlayer();
		if (player == null) {
			return;
		}

		int sellTune = amount * 50;
		int remainTune = player.maxTune - player.tune;
		
		if (sellTune > remainTune && !confirmed) {
			SceneManager.Instance.Popup("CommonPopup").Show(
				CommonPopup.ButtonType.OK_CANCEL,
				string.Format(Localization.Localize("GEM_SELL_FULL_MONEY"), 50), 
				() => { SellGem(gemNo, gemLevel, amount, true); }, null);
			return;
		}
		
		// Only gems with a positive playerGemNum are sent, and sellGemCount counts just those.
		List<Gem> selectedGems = InventoryData.Inventory.FindGems(gemNo, gemLevel, amount);
		List<long> playerGemNums = new List<long> ();
		foreach (Gem gem in selectedGems) {
			if (gem.playerGemNum > 0) {
				playerGemNums.Add(gem.playerGemNum);
			}
		}

		sellGemCount = playerGemNums.Count;
		sellGemAmount = Mathf.Min(sellTune, remainTune);

		// Clicks stay disabled until OnCompleteSellGem or OnApiError turns them back on.
		SceneManager.Instance.EnableClick (false);
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress (ApiRequestFactory.SellGem (playerGemNums.ToArray ()),
		                                                             OnCompleteSellGem,
		                                                             OnApiError);
	}

	private void OnCompleteSellGem() {
		SceneManager.Instance.EnableClick (true);

		string message = string.Format(Localization.Localize("INVENTORY_SELL_GEM_COMPLETE"), sellGemCount, sellGemAmount);
		SceneManager.Instance.Popup("CommonPopup").Show (CommonPopup.ButtonType.OK, message, null, null);
	}

	private bool OnApiError(int code, string msg) {
		SceneManager.Instance.EnableClick (true);
		return false;
	}

	/// <summary>
	/// Tops the grid up to the free slot count without removing any extras. E.g. 30 slots with 12
	/// used gives 18, and with 5 filler cells already present, 13 more are added. When the count is
	/// already reached or the difference is negative, none are added.
	/// </summary>
	private void DrawEmptySlots() {
		
		Player player = SessionUtil.FindPlayer();
		if (player == null) {
			return;
		}

		int emptySlotCount = 0;
		for (int i = 0; i < grid.transform.childCount; i++) {
			if (grid.transform.GetChild(i).gameObject.name == "yEmptySlot") {
				emptySlotCount++;
			}
		}

		int extendedEmpty = player.gemInventorySlot - InventoryData.Inventory.gemUsedSlot;
		for (int i = emptySlotCount; i < extendedEmpty; i++) {
			GameObject slot = NGUITools.AddChild(grid.gameObject, emptySlot);
			slot.transform.localScale = emptySlot.transform.localScale;
			slot.name = "yEmptySlot";
		}

		extendInventoryButton.SetActive(player.gemInventorySlot < 100);
	}

	/// <summary>
	/// Clears the selection and hides the border without moving it, so the border stays under its
	/// last cell.
	/// </summary>
	public void ResetSelectedGemObject() {
		this.selectedGemObject = null;
		this.gemSelectBorder.SetActive (false);
	}

	/// <summary>
	/// Rebuilds the grid after a data sync. The used slot count is recalculated before
	/// RefreshInventory because DrawEmptySlots subtracts it from the slot total. Since the
	/// selection is cleared first, RefreshInventory selects the new first cell outside UPGRADE.
	/// </summary>
	public void OnSyncInventoryData(ResultModifyContainer data) {
		
		selectedGemObject = null;
		gemSelectBorder.SetActive(false);

		ClearInventory ();
		InventoryData.Inventory.CalculateGemUsedSlot();
		RefreshInventory ();
	}

	/// <summary>
	/// Selects the first cell that matches the gem's level and number, without sound, after
	/// clearing that cell's temporary amount. A null gem clears only the selection field.
	/// </summary>
	public void SelectGem(Gem gem) {
		if (gem == null) {
			this.selectedGemObject = null;
			return;
		}

		GemObject[] gems = grid.GetComponentsInChildren<GemObject>(true);
		foreach (GemObject gemObject in gems) {
			if (gemObject.Gem != null && gemObject.Gem.gemLevel == gem.gemLevel && gemObject.Gem.gemNum == gem.gemNum) {
				gemObject.RestoreAmount();
				OnClickGem(gemObject, false);
				break;
			}
		}
	}

	/// <summary>
	/// Adds one temporary gem. An existing cell with the same level and number whose summary amount
	/// is below 10 takes it as a delta of +1 and is marked temporary. Otherwise a new cell is made
	/// at worldPosition with a summary amount of 1 and delta 0, and the grid is re-sorted and laid
	/// out with spring. E.g. a full stack of 10 is passed over and a new cell is added.
	/// </summary>
	public void AddTemporaryGemToInventory(Gem gem, Vector3 worldPosition) {
		Debug.Log ("AddGemToInventory");

		GemObject[] gems = grid.GetComponentsInChildren<GemObject>(true);
		foreach (GemObject gemObject in gems) {
			if (gemObject.Gem == null || gemObject.InventoryGemSummary == null || gemObject.InventoryGemSummary.amount >= 10) {
				continue;
			}

			if (gemObject.Gem.gemLevel == gem.gemLevel && gemObject.Gem.gemNum == gem.gemNum) {
				gemObject.InventoryGemSummary.istempGem = true;
				gemObject.TemporaryDeltaAmount(1);
				return;
			}
		}
		
		GameObject g = NGUITools.AddChild(grid.gameObject, gemPrefab);
		g.transform.position = worldPosition;

		Vector3 pos = g.transform.localPosition;
		pos.z = -10f;
		g.transform.localPosition = pos;
		g.name = "new";

		Zenrilin.Model.Inventory.InventoryGemSummary summary = new Zenrilin.Model.Inventory.InventoryGemSummary {
			no = gem.gemNum,
			level = gem.gemLevel,
			amount = 1,
			baseGem = gem,
			istempGem = true
		};
		
		GemObject gemObject_ = g.GetComponent<GemObject>();
		gemObject_.SetGem(gem, true);
		gemObject_.SetTemporaryAmount(0);
		gemObject_.OnClick = (clicked) => OnClickGem(clicked);
		gemObject_.InventoryGemSummary = summary;

		Sort ();
		grid.welvonor_SpringReposition = true;
		grid.Reposition();
	}

	/// <summary>
	/// Each cell flagged istempGem has its delta lowered by 1. Cells are not removed, and the flag
	/// stays set.
	/// </summary>
	public void RemoveTemporaryGems() {
		GemObject[] gems = grid.GetComponentsInChildren<GemObject>(true);
		foreach (GemObject gemObject in gems) {
			if (gemObject.Gem != null && gemObject.InventoryGemSummary != null && gemObject.InventoryGemSummary.istempGem) {
				gemObject.TemporaryDeltaAmount(-1);
			}
		}
	}
}
