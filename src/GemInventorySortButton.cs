/*
 * Toggles the gem sort between GEM_LEVEL and SLOT_TYPE on each click. The label changes to the
 * localized name of the new mode, and the mode goes to OnChangeSortMode when a handler is set.
 * Initialize sets the starting mode without raising the callback.
 */
using System;
using UnityEngine;
using Zenrilin.Support;

public class GemInventorySortButton : MonoBehaviour {

	public GameObject child;
	public UILabel label;
	public System.Action<GemPanel.GemSortMode> OnChangeSortMode;
	
	[HideInInspector]
	private GemPanel.GemSortMode gemSortMode;

	public void Initialize(GemPanel.GemSortMode mode) {
		gemSortMode = mode;
		UpdateButton();
		child.SetActive(true);
	}

	private void UpdateButton() {
		switch (gemSortMode) {
		case GemPanel.GemSortMode.GEM_LEVEL:
			label.text = Localization.Localize("GEM_SORT_LEVEL");
			break;
		case GemPanel.GemSortMode.SLOT_TYPE:
			label.text = Localization.Localize("GEM_SORT_TYPE");
			break;
		}
	}

	private void OnClickSort() {
		if (gemSortMode == GemPanel.GemSortMode.GEM_LEVEL) {
			gemSortMode = GemPanel.GemSortMode.SLOT_TYPE;
		}
		else {
			gemSortMode = GemPanel.GemSortMode.GEM_LEVEL;
		}
		
		UpdateButton();

		if (OnChangeSortMode != null) {
			OnChangeSortMode(gemSortMode);
		}
	}
}
