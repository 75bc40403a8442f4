using UnityEngine;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Passive that only sets the "TimeBoost" option and icon; the combat manager and the pads
	/// then run their clocks at 2 - buffEffectStat.
	/// </summary>
	public class TimeBoost : ISkill
	{
		public TimeBoost()
		{
		}

		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			combatSkill = skill;
			standbyTime = 0.5f;
			iconSpriteName = "skill_icon_20";
			preEffect = false;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = "P";
			slotNum = buttonSlot;
			skillSortOrder = 120;
			// A passive is never activated, so the icon and option are applied here and removed
			// in RemovePassive.
			this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			this.gameManager.SetSkillOption("TimeBoost");
			active = false;
		}

		public override void Activate()
		{
		}

		public override void DeActivate()
		{
		}

		public override void DurationActivate()
		{
		}

		public override void PlayPreEffect()
		{
		}

		public override void RemovePassive()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption("TimeBoost");
		}

		public override void DurationActivateEffect()
		{
		}
	}
}
