/*
 * Enemy special pad attack buff with no per-tick effect in this class: Init shows the skill name
 * text and effect, registers the "MonsterSpecialPadAttack" option with the combat manager and adds
 * an enemy buff icon, and DeActivate releases that option and removes the icon by sprite name.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class MonsterSpecialPadAttack : ISkill {

		public MonsterSpecialPadAttack () {}

		/**
		 * 몬스터는 iconSpriteName으로 텍스트 구분
		 * */
		public override void Init(CombatPlayManager gameManager
		                          , Zenrilin.Model.CombatSkill skill, int buttonSlot) {
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_24";
			this.preEffect = true;
			this.slotNum = buttonSlot;	

			this.gameManager.monsterSkillNameSprite.GetComponent<UISprite>().spriteName = "text_monsterSkill_specialPad";
			this.gameManager.monsterSkillNameSprite.SetActive(true);
			this.gameManager.monsterSkillEffect.SetActive(true);
			// DeActivate must release this same string for the option to be cleared.
			this.gameManager.SetEnemySkillOption("MonsterSpecialPadAttack");
			this.gameManager.enemyBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
		}
		
		
		public override void Activate() {
			
		}
		
		public override void DeActivate() {
			this.gameManager.ReleaseEnemySkillOption("MonsterSpecialPadAttack");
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
