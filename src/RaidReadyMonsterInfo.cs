/*
 * Fills the monster's name, story, attack power and remaining HP from a RaidInfo, whose
 * raidMonster and raidRunningStatus must both be set.
 */
using UnityEngine;
using Zenrilin.Model;

public class RaidReadyMonsterInfo : MonoBehaviour 
{
	public UISlider hpBar;
	public UILabel hpLabel;
	public UILabel monsterNameLabel;
	public UILabel monsterAttackPowerLabel;
	public UILabel monsterStoryLabel;

	public void Init(RaidInfo info)
	{
		monsterNameLabel.text = info.raidMonster.monsterName;
		monsterStoryLabel.text = info.raidMonster.monsterStory;
		monsterAttackPowerLabel.text = info.raidRunningStatus.monsterAp.ToString("N0");

		// Remaining HP is monsterHp minus damage plus healHp, clamped at 0 for the label only. For
		// example, 1000 − 1200 + 50 shows "0 / 1,000", with the maximum in the grey colour tag.
		hpLabel.text = (info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp < 0 ? 0 : info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp).ToString("N0") + "[cccccc] / " + info.raidRunningStatus.monsterHp.ToString("N0");
		// The bar uses the same difference without the clamp: 1000 − 400 + 0 gives 0.6.
		hpBar.sliderValue = (float)((float)(info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp) / (float)info.raidRunningStatus.monsterHp);
	}
}
