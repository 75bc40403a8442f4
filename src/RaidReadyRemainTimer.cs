/*
 * Counts down the raid's remaining time in real time and updates the label once per whole second.
 * When the count reaches zero it calls back RaidReadyManager.RaidTimeOver. A second countdown for
 * the monster skill runs while fewer players have joined than demanded. Nothing updates until Init
 * has supplied raidInfo, and Stop freezes both countdowns.
 */
using UnityEngine;
using Zenrilin.Model;

public class RaidReadyRemainTimer : MonoBehaviour
{
	RaidInfo raidInfo;
	RaidReadyManager raidReadyManager;

	public UILabel timeLabel;

	public float skillCurrentTime;

	float startTime;
	float originLeftTime;
	float leftTime;
	int leftTimeInt;

	float skillStartTime;
	float skillOriginLeftTime;
	float skillLeftTime;
	int skillLeftTimeInt;

	bool raidEnd;
	bool stop;

	string second;

	public GameObject monsterSkillTitle;
	public UILabel skillRemainTimeLabel;
	public UILabel userCountLabel;

	public void Init (RaidInfo info, RaidReadyManager manager)
	{
		raidInfo = info;
		raidReadyManager = manager;

		second = Localization.Localize("SECOND");

		// realtimeSinceStartup ignores Time.timeScale, so pausing the game does not slow the
		// countdown.
		startTime = Time.realtimeSinceStartup;

		if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.RUNNING)
		{
			// leftSeconds of 3725.6 floors to 3725 and shows "- 01:02:05".
			leftTime = originLeftTime = raidInfo.leftSeconds;
			leftTimeInt = Mathf.FloorToInt(leftTime);
			timeLabel.text = "- " + (leftTimeInt / 3600).ToString("D2") + ":" + (leftTimeInt % 3600 / 60).ToString("D2") + ":" + (leftTimeInt % 60).ToString("D2") + second;
		
			// The skill timer starts only while the join count is below the demand, the skill is
			// active and it has time left.
			if (info.nowJoinCount < info.demandJoinCount && raidInfo.activeSkill && raidInfo.raidActiveSkill.leftSeconds > 0)
			{
				userCountLabel.text = info.nowJoinCount.ToString("N0") + "/" + info.demandJoinCount.ToString("N0");

				skillStartTime = Time.realtimeSinceStartup;
				skillLeftTime = skillOriginLeftTime = raidInfo.raidActiveSkill.leftSeconds;
				skillLeftTimeInt = Mathf.FloorToInt(skillLeftTime);
				skillRemainTimeLabel.text = "- " + (skillLeftTimeInt / 3600).ToString("D2") + ":" + (skillLeftTimeInt % 3600 / 60).ToString("D2") + ":" + (skillLeftTimeInt % 60).ToString("D2") + second;
			
				monsterSkillTitle.SetActive(true);
			}
		}
	}

	void Update ()
	{
		if (!stop)
		{
			if (raidInfo != null && !raidEnd)
			{
				// When Init skipped the RUNNING branch, originLeftTime is 0, so the first frame
				// floors below zero and ends the countdown at once.
				leftTime = originLeftTime - Time.realtimeSinceStartup + startTime;
				if (Mathf.FloorToInt(leftTime) != leftTimeInt)
				{
					leftTimeInt = Mathf.FloorToInt(leftTime);
					timeLabel.text = "- " + (leftTimeInt / 3600).ToString("D2") + ":" + (leftTimeInt % 3600 / 60).ToString("D2") + ":" + (leftTimeInt % 60).ToString("D2") + second;

					// raidEnd is set so that RaidTimeOver is called only once.
					if (leftTimeInt <= 0)
					{
						timeLabel.text = "- 00:00:00" + second;
						monsterSkillTitle.SetActive(false);

						raidEnd = true;
						raidReadyManager.RaidTimeOver();
					}
				}

				// The skill label is rebuilt every frame. Setting skillLeftTime to 0 at the end
				// fails this check afterwards, so RefreshRaidInfo is called only once.
				if (raidInfo.nowJoinCount < raidInfo.demandJoinCount && raidInfo.activeSkill && skillLeftTime > 0)
				{
					skillLeftTime = skillOriginLeftTime - Time.realtimeSinceStartup + skillStartTime;
					skillLeftTimeInt = Mathf.FloorToInt(skillLeftTime);
					skillRemainTimeLabel.text = "- " + (skillLeftTimeInt / 3600).ToString("D2") + ":" + (skillLeftTimeInt % 3600 / 60).ToString("D2") + ":" + (skillLeftTimeInt % 60).ToString("D2") + second;

					if (skillLeftTimeInt <= 0)
					{
						monsterSkillTitle.SetActive(false);
						skillLeftTime = 0;
						raidReadyManager.RefreshRaidInfo();
					}
				}
			}
		}
	}

	public void Stop()
	{
		stop = true;
	}
}
