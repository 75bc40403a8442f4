using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The panel of the "gem" scene. It hosts the gem inventory and the equip view. The scene is
/// opened with a display mode, with a Gem (shown in detail and selected) or with a Monster (whose
/// gem slots are edited).
/// </summary>
public class GemPanel : PanelBase
{
	public enum GemPanelDisplayMode
	{
		EQUIP,
		GEM_DETAIL,
		UPGRADE,
	}

	public enum GemSortMode
	{
		GEM_LEVEL,
		SLOT_TYPE,
	}

	public GemInventory gemInventory;
	public GemEquip gemEquip;
	public GemInventorySortButton sortButton;

	private GemSortMode sortMode = GemSortMode.GEM_LEVEL;
	private GemPanelDisplayMode displayMode = GemPanelDisplayMode.GEM_DETAIL;

	public override void Show(params object[] param)
	{
		object first = param.Length > 0 ? param[0] : null;
		Monster monster = first as Monster;
		Gem gem = first as Gem;

		if (first is GemPanelDisplayMode)
			displayMode = (GemPanelDisplayMode)first;
		else if (monster != null)
			displayMode = GemPanelDisplayMode.EQUIP;
		else
			displayMode = GemPanelDisplayMode.GEM_DETAIL;

		base.Show(param);

		if (sortButton != null)
		{
			sortButton.OnChangeSortMode = OnChangeSortMode;
			sortButton.Initialize(sortMode);
		}

		gemInventory.OnSelectInventoryGem = OnSelectInventoryGem;
		gemInventory.Initialize(sortMode, displayMode, monster);

		if (gemEquip != null)
		{
			if (displayMode == GemPanelDisplayMode.EQUIP && monster != null)
				gemEquip.Initialize(monster);
			else
				gemEquip.Hide();
		}

		if (gem != null)
		{
			gemInventory.SelectGem(gem);
		}
	}

	public override void OnSyncInventoryData(ResultModifyContainer data)
	{
		gemInventory.OnSyncInventoryData(data);
	}

	void OnChangeSortMode(GemSortMode mode)
	{
		sortMode = mode;
		gemInventory.ChangeSort(mode);
	}

	/// <summary>
	/// While a monster is being equipped, a gem picked in the inventory goes to the equip view.
	/// </summary>
	void OnSelectInventoryGem(GemObject gemObject, bool selected, GemInventoryButton.UpgradeButtonStatus status)
	{
		if (displayMode == GemPanelDisplayMode.EQUIP && gemEquip != null && selected)
		{
			gemEquip.OnSelectSourceGem(gemObject);
		}
	}
}
