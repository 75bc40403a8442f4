/*
 * Applies a poison damage-over-time debuff to the enemy. Activate refreshes the enemy debuff icon,
 * spawns a smoke animator at the monster if none exists and plays the sound. DurationActivate
 * deals one tick of damage from dotDamagePercent and attack power, with a hit animation, an icon
 * flash and a damage label. DurationActivateLastTic does the same, scaled by a multiplier.
 * DeActivate clears the icon and tells the animator to destroy itself.
 */
using UnityEngine;
using Zenrilin.Model;
using tk2dRuntime;

namespace Zenrilin.Ingame
{
	public class Poison : ISkill
	{
		private GameObject clonePadSkillAnimator;
		/// <summary>
		/// Activate sends these two clip names to the spawned animator.
		/// </summary>
		public string PlayClipNamePtr = "PoisonSmokePtr";
		public string PlayClipNameLoop = "PoisonSmokeLoop";


		public Poison() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_02";
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_2");
			skillSoundSource = gameManager.skillSound[buttonSlot];
			skillSoundSource.clip = skillSound;
			skillSoundSource.loop = false;
			
			active = false;
			
			effectPrefab = (GameObject)gameManager.bundleSkill.Load("Poison", typeof(GameObject));
			skillSortOrder = 2;
		}
		
		public override void Activate()
		{
			// The icon is reset before it is set, so recasting leaves a single icon for this slot.
			gameManager.enemyDebuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.enemyDebuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			
			// Recasts reuse the existing animator, so repeated Activate calls keep one smoke
			// effect.
			if (this.clonePadSkillAnimator == null)
			{
				this.clonePadSkillAnimator = (GameObject)MonoBehaviour.Instantiate(effectPrefab);
				this.clonePadSkillAnimator.transform.position = gameManager.monsterMoveManager.gameObject.transform.position;
				this.clonePadSkillAnimator.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
				this.clonePadSkillAnimator.SendMessage("SetAnimationClipPtr", PlayClipNamePtr);
				this.clonePadSkillAnimator.SendMessage("SetAnimationClipLoop", PlayClipNameLoop);
				this.clonePadSkillAnimator.SendMessage("SetAnimatorType", "MONSTER");
			}

			if (gameManager.configSFX)
			{
				skillSoundSource.Play();	
			}
			active = true;
		}
		
		
		public override void DeActivate()
		{
			gameManager.enemyDebuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			if (this.clonePadSkillAnimator != null)
			{
				// The animator is told to destroy itself by message. The reference is then cleared
				// so the next Activate spawns a fresh one.
				this.clonePadSkillAnimator.SendMessage("DestroyAnimator");
				this.clonePadSkillAnimator = null;
			}
			active = false;
		}
		
		
		public override void DurationActivate()
		{
			// Tick example: dotDamagePercent 2 with attack power 150 deals 300. The same
			// expression is computed again for the label.
			gameManager.DamageToEnemyNoEffect((int)((float)combatSkill.dotDamagePercent * gameManager.GetPlayerCombatStat().GetAttackPower()));
			gameManager.monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("PoisonSmokePtr");
			gameManager.enemyDebuffIconPanel.SendMessage("ActivateBuffIconEffect", iconSpriteName);
			gameManager.CreateMonsterDamageLabel((int)((float)combatSkill.dotDamagePercent * gameManager.GetPlayerCombatStat().GetAttackPower()), false, false);
			if (gameManager.configSFX)
			{
				skillSoundSource.Play();	
			}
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

		public override void DurationActivateLastTic(float multiply)
		{
			// The multiplier scales the product before it is cast to int. For example, multiply
			// 1.5, percent 2 and power 150 deal 450.
			gameManager.DamageToEnemyNoEffect((int)(multiply * (float)combatSkill.dotDamagePercent * gameManager.GetPlayerCombatStat().GetAttackPower()));
			gameManager.monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("PoisonSmokePtr");
			gameManager.enemyDebuffIconPanel.SendMessage("ActivateBuffIconEffect", iconSpriteName);
			gameManager.CreateMonsterDamageLabel((int)(multiply * (float)combatSkill.dotDamagePercent * gameManager.GetPlayerCombatStat().GetAttackPower()), false, false);
			if (gameManager.configSFX)
			{
				skillSoundSource.Play();	
			}
		}
	}
}
