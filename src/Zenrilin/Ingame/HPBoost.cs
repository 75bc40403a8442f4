/*
 * Passive skill applied in Init. It saves the player's max and current HP, raises max HP by
 * buffEffectStat (plus dotDamageMultiply for skill 66 in raid combat), adjusts current HP, shows
 * the buff icon and sets the "HPBoost" option. RemovePassive clears the icon and option and
 * refreshes the HP label. It puts max and current HP back to originalHP only under IngameManager.
 * Activate and the other overrides are empty.
 */
using System;
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class HPBoost : ISkill {
		private int originCurrentHp;

		public HPBoost()
		{
				
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
				this.gameManager = gameManager;
				combatSkill = skill;
				standbyTime = 0.5f;
			// Skill number 66 gets its own icon and, in raids, the extra raid bonus below.
			if (combatSkill.skillNum == 66)
			{
				iconSpriteName = "skill_icon_42";
			}
			else
			{
				iconSpriteName = "skill_icon_18";
			}
				preEffect = false;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = "P";
				slotNum = buttonSlot;
				originalHP = gameManager.GetPlayerCombatStat().GetMaxHp();
				// Read before max HP changes, so the ratio computed below uses the pre-boost
				// values.
				originCurrentHp = gameManager.GetPlayerCombatStat().GetCurrentHp(gameManager.integrity);
			

			if (gameManager is RaidCombatManager && combatSkill.skillNum  == 66)
			{
				gameManager.GetPlayerCombatStat().SetMaxHp(Mathf.RoundToInt(originalHP + originalHP * Convert.ToSingle(combatSkill.buffEffectStat + combatSkill.dotDamageMultiply)));
			}
			else
			{
				// For example, max 1000 with buffEffectStat 0.2 gives RoundToInt(1000 + 200) =
				// 1200.
				gameManager.GetPlayerCombatStat().SetMaxHp(Mathf.RoundToInt(originalHP + originalHP * Convert.ToSingle(combatSkill.buffEffectStat)));
			}
			if (gameManager is IngameManager)
			{
				// Under IngameManager the player starts from the new maximum.
				gameManager.GetPlayerCombatStat().SetCurrentHp(gameManager.integrity,gameManager.GetPlayerCombatStat().GetMaxHp());
			}
			else
			{
				// Other managers keep the same HP fraction. For example, 500 of 1000 becomes
				// 500/1000 * 1200 = 600.
				gameManager.GetPlayerCombatStat().SetCurrentHp(gameManager.integrity, Mathf.RoundToInt((float)originCurrentHp/(float)originalHP * (float)gameManager.GetPlayerCombatStat().GetMaxHp())); //원래 현재체력 / 원래 최대체력 = 원래 현재체력 비율. 스킬 증가량 * 현재체력 비율 = 실제로 증가한 현재체력.
				
			}
				skillSortOrder = 118;
				this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
				this.gameManager.SetSkillOption("HPBoost");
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
			if(gameManager is IngameManager)
			{
				gameManager.GetPlayerCombatStat().SetMaxHp(originalHP);
				gameManager.GetPlayerCombatStat().SetCurrentHp(gameManager.integrity,originalHP);
			}
				gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon",slotNum);
				gameManager.ReleaseSkillOption("HPBoost");
				// Rebuilt in every case, so the label matches whatever max and current HP are
				// after removal.
				gameManager.playerHpLabel.text = gameManager.GetPlayerCombatStat().GetCurrentHp(gameManager.integrity).ToString() + " / " + gameManager.GetPlayerCombatStat().GetMaxHp().ToString();
		}

                public override void DurationActivateEffect ()
                {
                }
	}
}
