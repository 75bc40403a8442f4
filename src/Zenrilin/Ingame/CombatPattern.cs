/*
 * Spawns pads from a script, patternDatas, using one entry per Tic. Each entry gives a cell by row
 * and column, the interval to the next Tic, and its own forecast and delay times. padIndex holds
 * the cell of the current entry and patternIndex points at it. Once the list is used up, Tic does
 * nothing. GetTicInterval gives the interval of the entry just used, made shorter by FastPad.
 * Timeouts and clicks never call Tic here, so the pace comes only from those intervals. Random is
 * written as UnityEngine.Random because System is imported too.
 */
using UnityEngine;
using System;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class CombatPattern : ICombat
	{
		/// <summary>
		/// The pad slot for the entry at patternIndex. It is set ahead of time so Tic can spawn
		/// without working it out again.
		/// </summary>
		private int padIndex;
		private int patternIndex;
		private float nextInterval;

		public CombatPattern()
		{
		}

		/// <summary>
		/// Init reads entry 0, so patternDatas must hold at least one entry. The first interval is
		/// loaded so GetTicInterval has a value before the first Tic.
		/// </summary>
		public override void Init(MonsterPhaseData monsterPhaseData, float playerCritRate, float enemyCritRate, float enemyCriticalFactor, float playerCriticalFactor, CombatPlayManager manager)
		{
			this.monsterPhaseData = monsterPhaseData;
			this.enemyCriticalRate = enemyCritRate;
			this.playerCriticalRate = playerCritRate;
			this.ingameManager = manager;
			this.patternIndex = 0;
			this.padIndex = CombatPlayManager.GetPadIndexByRowCol(monsterPhaseData.patternDatas[patternIndex].rowOrder, monsterPhaseData.patternDatas[patternIndex].columnOrder);
			this.nextInterval = (float)monsterPhaseData.patternDatas[patternIndex].interval;
			base.Init(monsterPhaseData, playerCritRate, enemyCritRate, enemyCriticalFactor, playerCriticalFactor,  manager);
		}

		public override void Tic()
		{
			if (patternIndex < monsterPhaseData.patternDatas.Count)
			{
				// If the scripted cell is live or can't spawn a pad, no pad appears, but the entry
				// is still used up and the script moves on.
				if (!ingameManager.padsList[padIndex].IsLive()
				    && ingameManager.CheckPossiblePadSpwanPosition(CombatPlayManager.GetPadPositionByIndex(padIndex)))
				{
					// A padDelayTime under 0.5 falls back to the phase's padAppearTime. For
					// example, 0 becomes padAppearTime plus jitter, while 1.2 becomes 1.2 plus
					// jitter. Both get the delay jitter.
					ingameManager.padsList[padIndex].Selected(CombatPlayManager.GetPadPositionByIndex(padIndex), IsCritical(), FindSpecialPadId(), monsterPhaseData.GetPhaseType(),
					                                          (float)monsterPhaseData.patternDatas[patternIndex].padForecastTime + UnityEngine.Random.Range((float)monsterPhaseData.minAdjustValue, (float)monsterPhaseData.maxAdjustValue),
					                                          monsterPhaseData.patternDatas[patternIndex].padDelayTime < 0.5f ? (float)monsterPhaseData.padAppearTime+ UnityEngine.Random.Range((float)monsterPhaseData.delayMinAdjustValue, (float)monsterPhaseData.delayMaxAdjustValue) : (float)monsterPhaseData.patternDatas[patternIndex].padDelayTime + UnityEngine.Random.Range((float)monsterPhaseData.delayMinAdjustValue, (float)monsterPhaseData.delayMaxAdjustValue));
				}
				// The interval is stored before the index moves on, so the wait before the next
				// Tic belongs to the entry just spawned.
				nextInterval = (float)monsterPhaseData.patternDatas[patternIndex].interval;
				++patternIndex;
				if (patternIndex < monsterPhaseData.patternDatas.Count)
				{
					// Works out the next cell directly as row*6+column, using the same stride as
					// the grid.
					padIndex = monsterPhaseData.patternDatas[patternIndex].rowOrder * 6 + monsterPhaseData.patternDatas[patternIndex].columnOrder;
				}
			}
		}

		/// <summary>
		/// The damage rules match the other strategies: 1 in defence (amoeba cores times
		/// amoebaCount) with a warning, and 0.1 otherwise. No Tic follows, because the script sets
		/// its own timing.
		/// </summary>
		public override void DelayTimeout(int padIndex, bool isCritical)
		{
			//defence phase
			if (ingameManager.combatStat.GetCurrentPhase() == Phase.DEFENCE)
			{
				if (ingameManager.padsList[padIndex].padType == PadType.AMOEBA_CORE)
				{
					ingameManager.DamageToPlayer(isCritical, 1 * ingameManager.padsList[padIndex].amoebaCount);
				}
				else
				{
					ingameManager.DamageToPlayer(isCritical, 1);
				}
				ingameManager.warningSprite.Warning();
			}
			else
			{
				if (ingameManager.padsList[padIndex].padType == PadType.AMOEBA_CORE)
				{
					ingameManager.DamageToPlayer(isCritical, (0.1f) * ingameManager.padsList[padIndex].amoebaCount);
				}
				else
				{
					ingameManager.DamageToPlayer(isCritical, 0.1f);
				}
			}

			ingameManager.PlaySoundPlayerHit();
			ingameManager.InitComboCount();
		}

		public override void CoolTimeout(int padIndex)
		{
		}

		/// <summary>
		/// Same rewards as the other strategies. A click does not move the script forward.
		/// </summary>
		public override void Clicked(int padIndex, bool isCritical, bool isCounter)
		{
			if (monsterPhaseData.GetPhaseType() == Phase.ATTACK)
			{
				//attack phase
				ingameManager.AddSkillCount(1);
				ingameManager.AddComboCount(1);
				ingameManager.monsterMoveManager.playerMissileList[padIndex].GetComponent<PlayerMissile>().FireFromPadPosition(ingameManager.padsList[padIndex].screenPos, isCritical);
			}
			//defence phase
			else
			{
				//counter
				if (isCounter == false)
				{
					ingameManager.AddSkillCount(2);
					ingameManager.AddComboCount(1);
					
					//for debuff stat test
					if (ingameManager.GetEnemyCombatStat().GetAttackPower() >= 100)
					{
						ingameManager.DamageToPlayer(isCritical, 0.01f);
					}
					else
					{
						ingameManager.DamageToPlayer(1);
					}	
				}
				else
				{
					ingameManager.AddSkillCount(1);
					ingameManager.AddComboCount(1);
					ingameManager.monsterMoveManager.playerMissileList[padIndex].GetComponent<PlayerMissile>().FireFromPadPosition(ingameManager.padsList[padIndex].screenPos, isCritical);
				}
			}

		}

		/// <summary>
		/// Each active skill_icon_29 skill under a FastPad entry takes (stat*5+5)/100 seconds off
		/// the interval. For example, stat 2 takes off 0.15 s. There is no break, so every FastPad
		/// entry in skillOpt applies again.
		/// </summary>
		public override float GetTicInterval()
		{
			float ticInterval = nextInterval;
			for (int i = 0; i < ingameManager.skillOpt.Count; i++)
			{
				if (ingameManager.skillOpt[i] == "FastPad")
				{
					for (int j = 0; j < ingameManager.combatSkills.Count; j++)
					{
						if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_29" && ingameManager.combatSkills[j].IsActive())
						{
							ticInterval -= ((float)ingameManager.combatSkills[j].combatSkill.buffEffectStat * 5 + 5) * 0.01f;	// 5(base) + skill_data.use_value_1(level add) %
						}
					}
				}
			}

			// The result never drops below 0, so a large buff just makes the next Tic come as soon
			// as it can.
			if (ticInterval > 0)
			{
				return ticInterval;
			}
			return 0.0f;
		}
	}
}
