/*
 * Shows one gem's name, description and icon, and enables the enhance button only when the gem is
 * upgradable. Visibility follows the GameObject's active state, and the go-to-gem click opens the
 * gem scene with the gem shown.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class GemInfoPopup : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descLabel;

	public GemObject gemObject;
	public UIImageButton gemEnhanceButton;

	public Action onHidePopup;

	private bool Visible
	{
		set
		{
			gameObject.SetActive(value);
			// Showing never fires onHidePopup; setting false fires it every time, even when the
			// panel was already hidden.
			if (!value && onHidePopup != null)
				onHidePopup();
		}

		get { return gameObject.activeSelf; }
	}

	private Gem gem;

	public void Show(Gem g)
	{
		Visible = true;

		gem = g;
		gemEnhanceButton.isEnabled = gem.Upgradable;
		nameLabel.text = gem.gemName;
		descLabel.text = gem.gemInfo;
		gemObject.SetGem(gem, true);
	}

	public void Hide()
	{
		Visible = false;
	}

	private void OnClickGoToGem()
	{
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.GoToScene("gem", gem);
		}
	}
}
