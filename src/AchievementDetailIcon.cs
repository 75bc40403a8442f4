/*
 * Fills an NGUI achievement entry from an AchievementDetail. Assigning the property writes the
 * reward amount and the localized clear count into the labels. It shows only the icon for the
 * reward currency, plus the clear mark once achieved.
 */
using UnityEngine;
using Zenrilin.Model;

public class AchievementDetailIcon : MonoBehaviour 
{
	public UILabel labelAmount;
	public UILabel labelCount;

	public GameObject nepIcon;
	public GameObject gachaIcon;
	public GameObject clearIcon;

	AchievementDetail detail;
	public AchievementDetail AchievementDetail
	{
		get
		{
			return detail;
		}
		set
		{
			detail = value;
			labelAmount.text = string.Format("{0}", detail.rewardAmount);
			labelCount.text = string.Format(Localization.instance.Get("ACHIEVEMENT_DETAIL_COUNT"), detail.clearCount);

			NGUITools.SetActive(nepIcon, detail.RewardMoneyType == MoneyType.NEP);
			NGUITools.SetActive(gachaIcon, detail.RewardMoneyType == MoneyType.GATCHAR_POINT);
			NGUITools.SetActive(clearIcon, detail.achieved);
		}
	}
}
