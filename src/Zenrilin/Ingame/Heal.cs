/*
 * Instant heal: Activate restores buffEffectStat times max HP, capped at max HP. It shows a
 * "+amount" label, refreshes the HP display, flashes the HP bar, plays the sound if SFX is on and
 * starts the heal particles. It never changes active, and every other override is empty.
 */
using System;
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class Heal : ISkill {

           	public Heal()
		{
				
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
				this.gameManager = gameManager;
				combatSkill = skill;
				standbyTime = 0.5f;
			// Skill number 64 uses a different icon from the default heal.
			if (combatSkill.skillNum == 64)
			{
				iconSpriteName = "skill_icon_40";
			}
			else
			{
				iconSpriteName = "skill_icon_34";
			}
				
				preEffect = false;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
				slotNum = buttonSlot;
				skillSound = Resources.Load("Sound/CombatSE/SkillSE/se_skill_30_long") as AudioClip;
				skillSortOrder = 34;
				active = false;
		}

		public override void Activate()
		{
				int recoveryAmount = 0;
				// The heal amount is truncated to int before this comparison. The capped branch
				// also runs when the sum exactly equals max HP.
				if(gameManager.GetPlayerCombatStat().GetCurrentHp(gameManager.integrity) + (int)(Convert.ToSingle(combatSkill.buffEffectStat) * gameManager.GetPlayerCombatStat().GetMaxHp()) < gameManager.GetPlayerCombatStat().GetMaxHp())
				{
						// Uncapped case. For example, max 1000, current 300 and buffEffectStat 0.5
						// give 300 + 500 = 800, and recoveryAmount is 500.
						gameManager.GetPlayerCombatStat().SetCurrentHp(gameManager.integrity,gameManager.GetPlayerCombatStat().GetCurrentHp(gameManager.integrity) + (int)(Convert.ToSingle(combatSkill.buffEffectStat) * gameManager.GetPlayerCombatStat().GetMaxHp()));
                                        recoveryAmount = (int)(Convert.ToSingle(combatSkill.buffEffectStat) * gameManager.GetPlayerCombatStat().GetMaxHp());
                                }
                                else
                                {
                                        // Capped case. With current 700 the sum of 1200 is not
                                        // below 1000, so recoveryAmount is 1000 - 700 = 300 and HP
                                        // is set to 1000. This difference is computed before HP is
                                        // changed.
                                        recoveryAmount = gameManager.GetPlayerCombatStat().GetMaxHp() - gameManager.GetPlayerCombatStat().GetCurrentHp(gameManager.integrity);
                                        gameManager.GetPlayerCombatStat().SetCurrentHp(gameManager.integrity,gameManager.GetPlayerCombatStat().GetMaxHp());
                                }
				// The label shows the HP actually gained, not the nominal heal amount.
				gameManager.playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+"+recoveryAmount.ToString());

				gameManager.ShowPlayerHpLabel();
				// Warning(1) is called on every heal, including a heal that gains 0 HP at full
				// health.
				gameManager.playerHpBarHighLight.Warning(1);
				
			if (gameManager.configSFX == true) {
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
			
			gameManager.playerHealParticle.Play();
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
		}

                public override void DurationActivateEffect ()
                {
                }
	}

}
