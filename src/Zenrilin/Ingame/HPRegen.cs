/*
 * Passive skill with no per-activation work. Init shows the player buff icon and sets the
 * "HPRegen" option, and RemovePassive clears both. Any regeneration comes from the manager acting
 * on that option.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class HPRegen : ISkill
	{
		public HPRegen ()
		{
		}

		public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
				this.gameManager = gameManager;
				combatSkill = skill;
				standbyTime = 0.5f;
				iconSpriteName = "skill_icon_30";
				preEffect = false;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
				// "P" marks the pause icon as a passive instead of showing a combo count.
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = "P";
				slotNum = buttonSlot;
				skillSortOrder = 130;
				// Icon and option are set during Init, so the passive is live from setup until
				// RemovePassive.
				this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
				this.gameManager.SetSkillOption ("HPRegen");
				// Loads the short regen clip, while Heal uses the long one.
				skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skill_30_short") as AudioClip;
				active = false;
		}

		public override void Activate ()
		{
		}

		public override void DeActivate ()
		{
		}

		public override void DurationActivate ()
		{
		}

		public override void PlayPreEffect ()
		{
		}

		public override void RemovePassive ()
		{
				gameManager.playerBuffIconPanel.SendMessage ("ResetBuffIcon", slotNum);
				gameManager.ReleaseSkillOption ("HPRegen");
		}

                public override void DurationActivateEffect ()
                {

                }
	}
}
