/*
 * Gives an IngameManager monster at most one rage between full resets. Rage has roughly even odds
 * of firing, and only when no rage is active and none has happened since ResetAll. When it fires,
 * it plays the sound and attack animation, then SetSkill builds one enemy skill with tier-based
 * values and initialises it. Reset undoes the active skills but keeps raged set, so only ResetAll,
 * which also empties the list, allows another rage.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class MonsterRage
	{
		public List<ISkill> rageSkill;

		private IngameManager ingameManager;

		/// <summary>
		/// isRage means a rage is active now; raged means one has happened since Init or ResetAll.
		/// </summary>
		private bool isRage;

		private bool raged;

		private int tier;

		public void Init(IngameManager ingame, int tier)
		{
			rageSkill = new List<ISkill>();
			ingameManager = ingame;
			this.tier = tier;
			raged = false;
		}

		public bool IsRage()
		{
			return isRage;
		}

		public void Rage()
		{
			if (!isRage && !raged)
			{
				float num = Random.Range(0f, 1f);
				if (num > 0.5f)
				{
					isRage = true;
					raged = true;
					ingameManager.PlayRageSound(true);
					ingameManager.monsterMoveManager.AttackPlay();
					// The integer Random.Range excludes its maximum, so skills 0 to 3 can be
					// picked, and skill 4 only when ThemeNum is 2 or more.
					SetSkill(Random.Range(0, (ingameManager.ingamePanel.stageParam.ThemeNum >= 2) ? 5 : 4));
				}
			}
		}

		/// <summary>
		/// Keeps the skills in the list and leaves raged set, so Rage stays blocked until ResetAll.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < rageSkill.Count; i++)
			{
				rageSkill[i].DeActivate();
				rageSkill[i].RemovePassive();
			}
			isRage = false;
		}

		public void ResetAll()
		{
			for (int i = 0; i < rageSkill.Count; i++)
			{
				rageSkill[i].DeActivate();
				rageSkill[i].RemovePassive();
			}
			rageSkill.Clear();
			isRage = false;
			raged = false;
		}

		/// <summary>
		/// Tier values outside 1 to 5 skip the tier switches and leave those CombatSkill fields at
		/// their defaults.
		/// </summary>
		private void SetSkill(int randSkill)
		{
			CombatSkill combatSkill = new CombatSkill();
			switch (randSkill)
			{
			case 0:
				rageSkill.Add(new MonsterTrollTroll());
				combatSkill.skillType = "ACTIVE";
				combatSkill.buffEffectDuration = 4.0;
				combatSkill.buffEffectStat = 0.05000000074505806;
				break;
			case 1:
				rageSkill.Add(new MonsterAttackBoost());
				combatSkill.skillType = "PASSIVE";
				switch (tier)
				{
				case 1:
				case 2:
					combatSkill.buffEffectStat = 0.10000000149011612;
					break;
				case 3:
				case 4:
					combatSkill.buffEffectStat = 0.12999999523162842;
					break;
				case 5:
					combatSkill.buffEffectStat = 0.15000000596046448;
					break;
				}
				break;
			case 2:
				rageSkill.Add(new MonsterPoison());
				combatSkill.dotDamageDuration = 3.0;
				combatSkill.skillType = "ACTIVE";
				switch (tier)
				{
				case 1:
				case 2:
					combatSkill.dotDamagePercent = 0.15000000596046448;
					break;
				case 3:
				case 4:
					combatSkill.dotDamagePercent = 0.20000000298023224;
					break;
				case 5:
					combatSkill.dotDamagePercent = 0.30000001192092896;
					break;
				}
				break;
			case 3:
				rageSkill.Add(new MonsterHeal());
				combatSkill.skillType = "ACTIVE";
				// tier / 2 is integer division before CeilToInt, so tier 1 gives 0.1, tiers 2 and
				// 3 give 0.15, and tiers 4 and 5 give 0.2.
				combatSkill.buffEffectStat = 0.1f + 0.05f * Mathf.CeilToInt((float)(tier / 2));
				break;
			case 4:
				rageSkill.Add(new MonsterSpecialPadAttack());
				combatSkill.skillType = "ACTIVE";
				// Gives a combo count from 1 to 3, because the integer maximum is exclusive.
				combatSkill.requireComboCount = Random.Range(1, 4);
				switch (tier)
				{
				case 1:
				case 2:
					combatSkill.buffEffectStat = 0.30000001192092896;
					combatSkill.buffEffectDuration = 2.0;
					break;
				case 3:
				case 4:
				case 5:
					combatSkill.buffEffectStat = 0.30000001192092896;
					combatSkill.buffEffectDuration = 3.0;
					break;
				}
				break;
			}
			// The list is empty before the Add, because raged blocks SetSkill until Init or
			// ResetAll has emptied it, so this loop initialises exactly one skill.
			for (int i = 0; i < rageSkill.Count; i++)
			{
				rageSkill[i].Init(ingameManager, combatSkill, 0);
			}
		}
	}
}
