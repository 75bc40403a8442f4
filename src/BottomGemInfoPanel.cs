/*
 * Fills a gem preview and the name and info labels from a Gem, then shows or hides the panel's
 * GameObject through NGUITools.
 */
using UnityEngine;

using Zenrilin.Model;

public class BottomGemInfoPanel : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public GemObject gemObject;

	public void Show(Gem gem)
	{
		gemObject.SetGem(gem, false);
		nameLabel.text = gem.gemName;
		descriptionLabel.text = gem.gemInfo;
		
		NGUITools.SetActive(gameObject, true);
	}
	
	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
