using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

/// <summary>
/// Explains reincarnation on the main screen: what the next one costs (home.reviveCost, one entry
/// per reincarnation already done) and how many have been used of the five.
/// </summary>
public class ReincarnationPopup : MonoBehaviour
{
	const int MaxReincarnation = 5;

	public UILabel CostLabel;
	public UILabel CountLabel;

	public void Show(Home home)
	{
		Player player = SessionUtil.FindPlayer();
		int done = player != null ? player.reviveCount : 0;

		if (CostLabel != null)
		{
			bool known = home != null && home.reviveCost != null && done < home.reviveCost.Count;
			CostLabel.text = known ? home.reviveCost[done].ToString("N0") : "-";
		}
		if (CountLabel != null)
		{
			CountLabel.text = string.Format("{0}/{1}", done, MaxReincarnation);
		}

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnClickClose()
	{
		Hide();
	}

	private void OnBackButtonPressed()
	{
		Hide();
	}
}
