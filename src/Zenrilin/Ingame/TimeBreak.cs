/*
 * Init sets the icon, sound, sort order and pause-screen icon for its button slot, and must run
 * before the other calls. Activate then adds the buff icon, sets the "TimeBreak" option, shows the
 * skill name and plays the sound when SFX is on. DeActivate undoes the icon and the option. The
 * remaining overrides are empty.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Timed buff: while the "TimeBreak" option is set, the combat manager and the pads run their
	/// clocks at 2 - buffEffectStat (in a raid, skill 69 uses dotDamageMultiply). Skill 69 shares
	/// this class and only changes the icon.
	/// </summary>
	public class TimeBreak : ISkill
	{
		public TimeBreak() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_21";
			if (combatSkill.skillNum == 69)
			{
				iconSpriteName = "skill_icon_45";
			}
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			// The pause label shows requireComboCount, the skill points that SkillButtonScript
			// compares with GetSkillPoint before a tap goes through.
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_21");
			
			active = false;
			skillSortOrder = 21;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			// The option stays set until DeActivate releases it.
			gameManager.SetSkillOption("TimeBreak");
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			if (gameManager.configSFX)
			{
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
			active = true;
		}
		
		public override void DeActivate()
		{
			// slotNum, kept from Init, picks the buff icon that is reset.
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption("TimeBreak");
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
