/*
 * Enemy skill that heals the enemy once, in Init, by buffEffectStat times max HP, capped at max
 * HP. It then refreshes the HP label, pops a "+amount" damage label on the monster, shows the
 * skill name and effect, flashes the HP bar and plays the heal particle. The other overrides are
 * empty.
 */
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class MonsterHeal : ISkill
	{
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			combatSkill = skill;
			standbyTime = 0.5f;
			iconSpriteName = "skill_icon_34";
			preEffect = true;
			this.slotNum = buttonSlot;
			// Holds the amount actually healed, which is the number shown on the label.
			long num = 0L;
			// If the full heal stays below max, it is added in full; otherwise HP is set to max.
			// For example, with max 1000 and stat 0.1, 500 becomes 600 with +100, and 950 becomes
			// 1000 with +50.
			if (this.gameManager.GetEnemyCombatStat().GetCurrentHp(this.gameManager.integrity) + (int)((float)combatSkill.buffEffectStat * this.gameManager.GetEnemyCombatStat().GetMaxHp()) < this.gameManager.GetEnemyCombatStat().GetMaxHp())
			{
				this.gameManager.GetEnemyCombatStat().SetCurrentHp(this.gameManager.integrity, this.gameManager.GetEnemyCombatStat().GetCurrentHp(this.gameManager.integrity) + (long)((float)combatSkill.buffEffectStat * this.gameManager.GetEnemyCombatStat().GetMaxHp()));
				num = (int)((float)combatSkill.buffEffectStat * this.gameManager.GetEnemyCombatStat().GetMaxHp());
			}
			else
			{
				num = this.gameManager.GetEnemyCombatStat().GetMaxHp() - this.gameManager.GetEnemyCombatStat().GetCurrentHp(this.gameManager.integrity);
				this.gameManager.GetEnemyCombatStat().SetCurrentHp(this.gameManager.integrity, this.gameManager.GetEnemyCombatStat().GetMaxHp());
			}
			this.gameManager.ShowEnemyHpLabel();
			// The label is a child of the monster object, so its scale and position below are in
			// the monster's local space.
			GameObject gameObject = NGUITools.AddChild(this.gameManager.monsterMoveManager.gameObject, (GameObject)Resources.Load("Ingame/Prefab/DamageLabel"));
			gameObject.SendMessage("SetLabelText", "+" + num.ToString());
			gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
			gameObject.transform.localPosition = new Vector3(0.00035f, -0.1134f, -0.188f);
			gameObject.GetComponent<UILabel>().color = new Color(0.29296875f, 255f, 0.29296875f, 1f);
			this.gameManager.monsterSkillNameSprite.GetComponent<UISprite>().spriteName = "text_monsterSkill_heal2";
			this.gameManager.monsterSkillNameSprite.SetActive(true);
			this.gameManager.monsterSkillEffect.SetActive(true);
			this.gameManager.enemyHpBarHighLight.Warning(1);
			this.gameManager.monsterMoveManager.Heal();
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
		}

		public override void DurationActivateEffect()
		{
		}
	}
}
