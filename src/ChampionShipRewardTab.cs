using UnityEngine;

/// <summary>
/// One tab of the championship reward popup: a rank range and what it earns. The texts are
/// localization keys set on the tab; SetReward puts them on the labels when the popup opens.
/// </summary>
public class ChampionShipRewardTab : MonoBehaviour
{
	public UILabel rankLabel;
	public string rankKey;
	public UILabel rewardLabel;
	public string rewardKey;

	public void SetReward()
	{
		if (rankLabel != null && !string.IsNullOrEmpty(rankKey))
			rankLabel.text = Localization.Localize(rankKey);
		if (rewardLabel != null && !string.IsNullOrEmpty(rewardKey))
			rewardLabel.text = Localization.Localize(rewardKey);
	}
}
