/*
 * Shows or hides the sell and upgrade buttons under child and sets their state. Sell is enabled
 * straight from the flag. Upgrade is enabled only for OK, and its label is the localized key
 * chosen by the status.
 */
using UnityEngine;

public class GemInventoryButton : MonoBehaviour {

	public GameObject child;
	public UIImageButton upgradeButton;
	public UIImageButton sellButton;
	public UILabel upgradeButtonLabel;

	public void Initialize() {
		child.SetActive(true);
	}
	
	public void Hide() {
		child.SetActive(false);
	}

	public enum UpgradeButtonStatus {
		OK,
		NO_MATERIAL_GEMS,
		MAX_LEVEL,
	}

	public void SetButtonEnable(bool sell, UpgradeButtonStatus upgrade) {
		sellButton.isEnabled = sell;
		upgradeButton.isEnabled = (upgrade == UpgradeButtonStatus.OK);

		string label = null;
		switch (upgrade) {
		case UpgradeButtonStatus.OK:
			label = "GEM_UPGRADE";
			break;

		case UpgradeButtonStatus.NO_MATERIAL_GEMS:
			label = "GEM_UPGRADE_BUTTON_NO";
			break;

		case UpgradeButtonStatus.MAX_LEVEL:
			label = "GEM_UPGRADE_BUTTON_MAX";
			break;
		}

		if (!string.IsNullOrEmpty(label)) {
			upgradeButtonLabel.text = Localization.Localize(label);
		}
	}
}
