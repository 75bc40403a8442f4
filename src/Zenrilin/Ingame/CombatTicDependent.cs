/*
 * Tops the board up on each Tic while the stage is in PHASE. It rolls a target count from the
 * concurrent pad limits, then takes away every cell that is already live or can't spawn, and
 * places only the difference. Timeouts and clicks never call Tic, so spawning follows only the
 * external tic interval from GetTicInterval.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class CombatTicDependent : ICombat
	{
		public CombatTicDependent()
		{
		}

		/// <summary>
		/// Besides copying the fields and base.Init rolling the special-4 rate, the grid is capped
		/// at 6×4 so row*6 indexing stays within the 24 slots.
		/// </summary>
		public override void Init(MonsterPhaseData monsterPhaseData, float playerCritRate, float enemyCritRate, float enemyCriticalFactor, float playerCriticalFactor, CombatPlayManager manager)
		{
			this.monsterPhaseData = monsterPhaseData;
			this.enemyCriticalRate = enemyCritRate;
			this.playerCriticalRate = playerCritRate;
			this.ingameManager = manager;
			base.Init(monsterPhaseData, playerCritRate, enemyCritRate, enemyCriticalFactor, playerCriticalFactor,  manager);

			// Game Design : 여기서 가로 줄수랑 세로 줄수 처리해줌
			if (this.monsterPhaseData.gridColumnCount > 6)
			{
				this.monsterPhaseData.gridColumnCount = 6;
			}

			if (this.monsterPhaseData.gridRowCount > 4)
			{
				this.monsterPhaseData.gridRowCount = 4;
			}
		}

		public override void Tic()
		{
			if(ingameManager.stageStatus == StageStatus.PHASE)
			{
				// Only the first FastPad entry in skillOpt is used. Each active skill_icon_29
				// skill raises both bounds by its buffEffectStat.
				int minPad = monsterPhaseData.minConcurrentPad;
				int maxPad = monsterPhaseData.maxConcurrentPad;

				//스킬 패드 증가
				for (int i = 0; i < ingameManager.skillOpt.Count; i++)
				{
					if (ingameManager.skillOpt[i] == "FastPad")
					{
						for (int j = 0; j < ingameManager.combatSkills.Count; j++)
						{
							if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_29" && ingameManager.combatSkills[j].IsActive())
							{
								minPad += (int)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
								maxPad += (int)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
							}
						}
						break;
					}
				}




				// 몇 개의 패드 를 출현할 것인가 결정
				int appearPadCount = UnityEngine.Random.Range(Mathf.Min(minPad, monsterPhaseData.maxShowPad), Mathf.Min(maxPad + 1, monsterPhaseData.maxShowPad + 1));
				// This counts grid cells that are not candidates, whether live or blocked. It is
				// taken off the roll so pads already on the board count toward the target.
				int halfPadCount = 0;
				// 현재 출현 중인 패드를 확인하고 출현시키지 않기
				List<int> candidatePadPosition = new List<int>();
				for (int row = 0; row < monsterPhaseData.gridRowCount; ++row)
				{
					for (int column = 0; column < monsterPhaseData.gridColumnCount; ++column)
					{
						if (!ingameManager.padsList[column + row * 6].IsLive()
							&& ingameManager.CheckPossiblePadSpwanPosition(CombatPlayManager.GetPadPositionByIndex(column + row * 6)))
						{
							candidatePadPosition.Add(column + row * 6);
						}
						else
						{
							halfPadCount++;
						}
					}
				}
				// For example, a roll of 4 with 3 cells taken leaves 1 new pad. A roll of 2 with 3
				// taken goes negative, and nothing spawns.
				appearPadCount -= halfPadCount;
				// A picked cell is taken out of the candidates, so it can't be used twice. The
				// forecast time and delay time each get their own random jitter.
				for (; appearPadCount > 0 && candidatePadPosition.Count > 0; appearPadCount--)
				{
					int index = UnityEngine.Random.Range(0, candidatePadPosition.Count);
					ingameManager.padsList[candidatePadPosition[index]].Selected(CombatPlayManager.GetPadPositionByIndex(candidatePadPosition[index]), IsCritical(), FindSpecialPadId(), monsterPhaseData.GetPhaseType(),
					                                                             (float)monsterPhaseData.padForecastTime + UnityEngine.Random.Range((float)monsterPhaseData.minAdjustValue, (float)monsterPhaseData.maxAdjustValue),
					                                                             (float)monsterPhaseData.padAppearTime + UnityEngine.Random.Range((float)monsterPhaseData.delayMinAdjustValue, (float)monsterPhaseData.delayMaxAdjustValue));
					candidatePadPosition.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// A missed pad deals 1 in defence (amoeba cores times amoebaCount) and shows the warning,
		/// or deals 0.1 in other phases. The combo then resets. Unlike the Continuous strategy, Tic
		/// isn't called here.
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
		/// Attack hits and counters add 1 skill and fire the slot's missile. A normal defence block
		/// adds 2 skill instead. Every hit adds 1 combo.
		/// </summary>
		public override void Clicked(int padIndex, bool isCritical, bool isCounter)
		{
			if (monsterPhaseData.GetPhaseType() == Phase.ATTACK)
			{
				ingameManager.AddSkillCount(1);
				ingameManager.AddComboCount(1);

				ingameManager.monsterMoveManager.playerMissileList[padIndex].GetComponent<PlayerMissile>().FireFromPadPosition(ingameManager.padsList[padIndex].screenPos, isCritical);
			}
			else
			{
				//defence phase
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

		public override float GetTicInterval()
		{
			return (float)monsterPhaseData.ticInterval;
		}
	}
}
