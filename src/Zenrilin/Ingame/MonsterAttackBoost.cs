/*
 * Enemy skill that raises the enemy's attack power once in Init by the fraction in buffEffectStat
 * and writes the saved value back in RemovePassive. Init also shows the buff icon, starts the
 * monster's rage tween, which switches it to FAST movement, and shows the skill name, effect and
 * attack-up popup. The other overrides are empty.
 */
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class MonsterAttackBoost : ISkill
	{
		/// <summary>
		/// Captured before the boost; Init must not run again before RemovePassive, or the boosted
		/// value becomes the one restored.
		/// </summary>
		private int originalAttackPower;

		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			combatSkill = skill;
			standbyTime = 0.5f;
			iconSpriteName = "skill_icon_19";
			preEffect = false;
			this.slotNum = buttonSlot;
			originalAttackPower = gameManager.GetEnemyCombatStat().GetAttackPower();
			// With attack power 200 and buffEffectStat 0.1, the result is RoundToInt(220) = 220.
			gameManager.GetEnemyCombatStat().SetAttackPower(Mathf.RoundToInt(originalAttackPower + (float)originalAttackPower * (float)combatSkill.buffEffectStat));
			this.gameManager.enemyBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			this.gameManager.monsterMoveManager.Rage(true);
			this.gameManager.monsterSkillNameSprite.GetComponent<UISprite>().spriteName = "text_monsterSkill_apUp";
			this.gameManager.monsterSkillNameSprite.SetActive(true);
			this.gameManager.monsterSkillEffect.SetActive(true);
			GameObject gameObject = NGUITools.AddChild(this.gameManager.padDisplayPanel, this.gameManager.monsterAPIncrease);
			gameObject.transform.position = this.gameManager.padDisplayPanel.transform.position;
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

		/// <summary>
		/// Undoes everything Init changed that persists: attack power, the buff icon found by
		/// iconSpriteName, and the rage tween.
		/// </summary>
		public override void RemovePassive()
		{
			gameManager.GetEnemyCombatStat().SetAttackPower(originalAttackPower);
			gameManager.enemyBuffIconPanel.SendMessage("ResetBuffIcon", iconSpriteName);
			gameManager.monsterMoveManager.Rage(false);
		}

		public override void DurationActivateEffect()
		{
		}
	}
}
