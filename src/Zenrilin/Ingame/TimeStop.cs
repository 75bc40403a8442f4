/*
 * Skill that, once Init has bound it to the manager and a pause-menu slot, sets the manager's
 * timeStop flag on Activate and clears it on DeActivate, showing and then resetting its buff icon
 * around that span; its tick, pre-effect and passive hooks do nothing.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Timed buff that stops time: while timeStop is set, the combat clock, the phase clock, the
	/// pad spawning and the pads' countdowns stand still.
	/// </summary>
	public class TimeStop : ISkill
	{
		public TimeStop() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_25";
			this.preEffect = false;
			// The pause-menu slot shows this skill's icon and the combo count it needs.
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			// Kept so that DeActivate resets the same buff icon that Activate set.
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_25");
			
			active = false;
			skillSortOrder = 25;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.timeStop = true;
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			// The sound plays only when sound effects are enabled in the config.
			if (gameManager.configSFX)
			{
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
			active = true;
		}
		
		public override void DeActivate()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.timeStop = false;
			active = false;
		}
		
		public override void DurationActivate()
		{
		}
		
		public override void PlayPreEffect()
		{
		}
		
		public override void RemovePassive()
		{
		}

		public override void DurationActivateEffect()
		{
		}
	}
}
