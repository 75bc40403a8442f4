using UnityEngine;

using Zenrilin.Model;

public class BottomBaitInfoPanel : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel descriptionLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The labels are filled before the panel is activated, so it never shows stale text.
	/// </summary>
	public void Show(Bait bait)
	{
		nameLabel.text = bait.baitName;
		descriptionLabel.text = bait.baitDescription;

		NGUITools.SetActive(gameObject, true);
	}

	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
