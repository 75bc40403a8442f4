/*
 * Monster poison debuff on the player. Init binds the skill sound to the manager's audio source
 * for this slot and shows the skill name, effect and player debuff icon; each DurationActivate
 * deals damage over time, flashes the poison warning and replays the sound.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class MonsterPoison : ISkill {

		public MonsterPoison () {}

		/**
		 * 몬스터는 iconSpriteName으로 텍스트 구분
		 * */
		public override void Init(CombatPlayManager gameManager
		                          , Zenrilin.Model.CombatSkill skill, int buttonSlot) {
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_02";
			this.preEffect = true;
			this.slotNum = buttonSlot;

			this.skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skill_2") as AudioClip;
			// Reuses the manager's per-slot audio source, so buttonSlot must be a valid index into
			// its skillSound array.
			this.skillSoundSource = this.gameManager.skillSound[buttonSlot];

			this.skillSoundSource.clip = this.skillSound;
			this.skillSoundSource.loop = false;

			this.gameManager.monsterSkillNameSprite.GetComponent<UISprite>().spriteName = "text_monsterSkill_poisonSmoke";
			this.gameManager.monsterSkillNameSprite.SetActive(true);
			this.gameManager.monsterSkillEffect.SetActive(true);
			this.gameManager.playerDebuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

			if (this.gameManager.configSFX)
				this.skillSoundSource.Play();
		}
		
		
		public override void Activate() {
		}
		
		public override void DeActivate() {	
			// Clears the icon by slot number rather than by sprite name.
			this.gameManager.playerDebuffIconPanel.GetComponent<BuffIconManager>().ResetBuffIcon(slotNum);
		}
		
		public override void DurationActivate() {
			// Damage is dotDamagePercent times the enemy's attack power, truncated to int: 0.1
			// against 255 gives 25.5, dealing 25.
			this.gameManager.DamageToPlayer((int)((float)combatSkill.dotDamagePercent * this.gameManager.GetEnemyCombatStat().GetAttackPower()));
			this.gameManager.enemyDebuffIconPanel.SendMessage("ActivateBuffIconEffect", iconSpriteName);
			this.gameManager.warningSprite.WarningPoison();
			
			if (this.gameManager.configSFX)
				this.skillSoundSource.Play();
		}
		
		public override void PlayPreEffect() {
		}
		
		public override void RemovePassive() {
		}

		public override void DurationActivateEffect () {
		}
	}

}
