using System.Collections;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The attendance screen shown when a streak was broken: it hands over the reward accumulated
/// over the streak. Show runs until the player taps the screen.
/// </summary>
public class RewardEnd : MonoBehaviour
{
	public RewardPanel.RewardLabel labels;

	private bool tapped;

	public IEnumerator Show(PlayerDailyReward reward)
	{
		RewardLabels.Fill(labels, reward.accumulateReward, reward.dayCount);

		tapped = false;
		gameObject.SetActive(true);

		while (!tapped)
		{
			yield return null;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void OnClick()
	{
		tapped = true;
	}
}

/// <summary>
/// Fills a RewardPanel.RewardLabel from one reward: the amount, the icon of its money and the
/// day count.
/// </summary>
static class RewardLabels
{
	public static void Fill(RewardPanel.RewardLabel labels, DailyRewardDetail detail, int dayCount)
	{
		if (labels == null)
		{
			return;
		}

		if (labels.dayCount != null)
			labels.dayCount.text = dayCount.ToString();

		if (detail == null)
		{
			return;
		}

		if (labels.rewardAmount != null)
			labels.rewardAmount.text = detail.amount.ToString("N0");

		bool nep = !string.IsNullOrEmpty(detail.moneyType) && detail.MoneyType == MoneyType.NEP;
		bool gacha = !string.IsNullOrEmpty(detail.moneyType) && detail.MoneyType == MoneyType.GATCHAR_POINT;
		if (labels.nepIcon != null)
			labels.nepIcon.SetActive(nep);
		if (labels.gachaIcon != null)
			labels.gachaIcon.SetActive(gacha);
	}
}
