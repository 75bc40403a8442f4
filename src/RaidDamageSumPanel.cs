/*
 * Shows the raid monster's minimum damage and lists the damage of each raid history whose status
 * is EXPIRED or END, in history order. Any other history is skipped, unused labels show "-", and
 * the listed damage is totalled.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;

public class RaidDamageSumPanel : MonoBehaviour
{
	public List<UILabel> damageLabels;
	public UILabel minDamageLabel;
	public UILabel sumDamageLabel;

	public RaidDamageSumPanel()
	{
	}

	/// <summary>
	/// damageLabels needs at least one entry per finished history. For example, with 3 labels and
	/// two finished histories of 500 and 300, the labels show "500", "300" and "-", and the sum
	/// shows "800".
	/// </summary>
	public void Init(RaidInfo info)
	{
		minDamageLabel.text = info.raidMonster.minDamage.ToString("N0");

		int index = 0;
		int sumDamage = 0;
		for (int i = 0; i < info.raidHistories.Count; i++)
		{
			if (info.raidHistories[i].raidStatus == RaidStatus.EXPIRED ||
				info.raidHistories[i].raidStatus == RaidStatus.END)
			{
				damageLabels[index].text = info.raidHistories[i].raidDamage.ToString("N0");
				sumDamage += info.raidHistories[i].raidDamage;
				index++;
			}
		}

		for (int i = index; i < damageLabels.Count; i++)
		{
			damageLabels[i].text = "-";
		}

		sumDamageLabel.text = sumDamage.ToString("N0");
	}
}
