/*
 * Monster self-heal over time. Init adds the enemy buff icon and shows the heal skill name and
 * effect; each DurationActivate restores a share of the enemy's max HP, capped at max, then shows
 * the amount as a floating label and plays the HP bar highlight and heal animation.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class MonsterTrollTroll : ISkill {

		public MonsterTrollTroll () {}

		/**
		 * 몬스터는 iconSpriteName으로 텍스트 구분
		 * */
		public override void Init(CombatPlayManager gameManager, 
		                          Zenrilin.Model.CombatSkill skill, int buttonSlot) {
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_35";
			this.preEffect = true;
			this.slotNum = buttonSlot;	
			this.gameManager.enemyBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

			this.gameManager.monsterSkillNameSprite.GetComponent<UISprite>().spriteName = "text_monsterSkill_heal1";
			this.gameManager.monsterSkillNameSprite.SetActive(true);
			this.gameManager.monsterSkillEffect.SetActive(true);
		}
		
		
		public override void Activate() {
			

		}
		
		public override void DeActivate() {
			this.gameManager.enemyBuffIconPanel.SendMessage("ResetBuffIcon", iconSpriteName);
		
		}
		
		public override void DurationActivate() {

			// Amount actually restored, shown in the label below.
			long effect = 0L;

			// The heal is buffEffectStat times max HP. With max 1000, current 900 and 0.05, 900 +
			// 50 < 1000, so HP becomes 950 and the label shows +50.
			if(this.gameManager.GetEnemyCombatStat().GetCurrentHp(gameManager.integrity) + (float)combatSkill.buffEffectStat * this.gameManager.GetEnemyCombatStat().GetMaxHp() < this.gameManager.GetEnemyCombatStat().GetMaxHp()) {
				this.gameManager.GetEnemyCombatStat().SetCurrentHp(gameManager.integrity,
				                                                      this.gameManager.GetEnemyCombatStat().GetCurrentHp(gameManager.integrity)
				                                                      + (int)((float)combatSkill.buffEffectStat * this.gameManager.GetEnemyCombatStat().GetMaxHp()));
				effect = (int)((float)combatSkill.buffEffectStat * this.gameManager.GetEnemyCombatStat().GetMaxHp());
			} else {
				// Reaching or passing max takes this branch: with current 980, effect is 1000 −
				// 980 = 20. It is read before HP is set to max, which would otherwise make it
				// zero.
				effect = this.gameManager.GetEnemyCombatStat().GetMaxHp() - this.gameManager.GetEnemyCombatStat().GetCurrentHp(gameManager.integrity);
				this.gameManager.GetEnemyCombatStat().SetCurrentHp(gameManager.integrity, 
				                                                   this.gameManager.GetEnemyCombatStat().GetMaxHp());
			}
			
			this.gameManager.ShowEnemyHpLabel();
			
			// The label is spawned from the DamageLabel prefab under the monster's object, with a
			// + prefix and a green tint to mark healing.
			GameObject damageLabel = NGUITools.AddChild(this.gameManager.monsterMoveManager.gameObject
			                                            , (GameObject)Resources.Load("Ingame/Prefab/DamageLabel"));
			damageLabel.SendMessage("SetLabelText", "+" + effect);
			damageLabel.transform.localScale = new Vector3(0.1f, 0.1f, 1);
			damageLabel.transform.localPosition = new Vector3(0.00035f, -0.1134f, -0.188f);
			damageLabel.GetComponent<UILabel>().color = new Color(0.29296875f, 255, 0.29296875f, 1);

			this.gameManager.enemyHpBarHighLight.Warning(1);
			this.gameManager.monsterMoveManager.Heal();
			
			this.gameManager.enemyBuffIconPanel.SendMessage("ActivateBuffIconEffect", iconSpriteName);

		}
		
		public override void PlayPreEffect() {
		}
		
		public override void RemovePassive() {
		}

		public override void DurationActivateEffect () {
		}
	}

}
