/*
 * Enemy invincibility buff: Init registers the "Invincibility" option with the combat manager,
 * shows its icon on the enemy buff panel and plays its sound when SFX are on, and DeActivate
 * clears the option and removes the icon by sprite name.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class MonsterInvincibility : ISkill {

		public MonsterInvincibility () {}

		/**
		 * 몬스터는 iconSpriteName으로 텍스트 구분
		 * */
		public override void Init(CombatPlayManager gameManager
		                          , Zenrilin.Model.CombatSkill skill, int buttonSlot) {
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_15";
			this.preEffect = false;
			this.slotNum = buttonSlot;	
			this.active = true;
			// The option stays set on the manager until DeActivate releases it under the same
			// string, so both names must match.
			this.gameManager.SetEnemySkillOption("Invincibility");
			this.gameManager.enemyBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

			this.skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skill_15") as AudioClip;
			active = true;
			
			if (this.gameManager.configSFX)
				AudioSource.PlayClipAtPoint(this.skillSound, this.gameManager.transform.position);
		}
		
		
		public override void Activate() {
			
		}
		
		public override void DeActivate() {
			active = false;
			this.gameManager.ReleaseEnemySkillOption("Invincibility");
			this.gameManager.enemyBuffIconPanel.SendMessage("ResetBuffIcon", iconSpriteName);
			
		}
		
		public override void DurationActivate() {

		}
		
		public override void PlayPreEffect() {
		}
		
		public override void RemovePassive() {
		}

		public override void DurationActivateEffect () {
		}
	}

}
