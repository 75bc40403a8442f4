/*
 * Writes the raid's active user count into every reward-by-rate label; the other fields are not
 * set here.
 */
using Zenrilin.Model;
using UnityEngine;
using System.Collections.Generic;

public class RaidRewardLine : MonoBehaviour
{
    public UILabel rankLabel;
	public List<UILabel> rewardByRateLabel;
	public UILabel rewardCutLineLabel;
    public GameObject highlightHorizon;
    public List<TweenScale> focusHighLight;

	public void Init(RaidInfo info)
	{
		foreach (var label in rewardByRateLabel)
		{
			label.text = info.activeUserCount.ToString();
		}
	}
}
