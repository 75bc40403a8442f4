using System.Collections;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The daily attendance screen: today's reward and the next day's. On the first showing after
/// login its stamp animation plays first; Show then runs until the player taps the screen.
/// </summary>
public class RewardContinue : MonoBehaviour
{
	public RewardPanel.RewardLabel todayLabels;
	public RewardPanel.RewardLabel tomorrowLabels;
	public Animation stampAnimation;

	private bool tapped;

	public IEnumerator Show(PlayerDailyReward reward, bool isFirst)
	{
		RewardLabels.Fill(todayLabels, reward.todayReward, reward.dayCount);
		RewardLabels.Fill(tomorrowLabels, reward.tomorrowReward, reward.dayCount + 1);

		tapped = false;
		gameObject.SetActive(true);

		if (isFirst && stampAnimation != null)
		{
			stampAnimation.Play();
			while (stampAnimation.isPlaying)
			{
				yield return null;
			}
		}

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
