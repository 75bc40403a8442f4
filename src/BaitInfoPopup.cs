using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Shows one bait from the monster book: its card, name and description, the monster it lures
/// and whether it can be produced in the yard.
/// </summary>
public class BaitInfoPopup : MonoBehaviour
{
	public BaitCard BaitCard;
	public UILabel BaitNameLabel;
	public UILabel BaitDescLabel;
	public UILabel TargetMonsterLabel;
	public GameObject ProductMark;

	public void Show(BaitCollectionData bait)
	{
		if (BaitCard != null)
			BaitCard.BaitCollectionData = bait;
		if (BaitNameLabel != null)
			BaitNameLabel.text = bait.baitName ?? string.Empty;
		if (BaitDescLabel != null)
			BaitDescLabel.text = bait.baitDescription ?? string.Empty;
		if (TargetMonsterLabel != null)
			TargetMonsterLabel.text = bait.targetMonster != null ? bait.targetMonster.monsterName : string.Empty;
		if (ProductMark != null)
			ProductMark.SetActive(bait.possibleProduct);

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnClickBG()
	{
		Hide();
	}

	private void OnBackButtonPressed()
	{
		Hide();
	}
}
