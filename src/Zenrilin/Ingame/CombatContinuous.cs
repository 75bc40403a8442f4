/*
 * Spawns pads in waves, starting a new wave only once every pad on the board is dead. Tic returns
 * early while any of the 24 slots is live, and otherwise calls ShowPad to place a random number of
 * pads on free cells. A delay timeout, a cool timeout and a click (unless time is stopped) each
 * call Tic again, so the next wave comes as soon as the board empties. A missed pad damages the
 * player, and a hit adds skill and combo counts and may fire a missile.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class CombatContinuous : ICombat
	{
		public CombatContinuous()
		{
		}

		/// <summary>
		/// The fields are copied before base.Init, which rolls currentSpecial4Rate from the phase
		/// data. The grid is then capped at 6 columns by 4 rows to match the 24 pad slots and the
		/// row*6 indexing in ShowPad.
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
				// The bound 24 is the full 6×4 grid. One live pad anywhere blocks the whole wave.
				for (int index = 0; index < 24; ++index)
				{
					if (ingameManager.padsList[index].IsLive() == true)
					{
						return;
					}
				}
				ShowPad();
			}
		}

		/// <summary>
		/// A pad left unanswered hurts the player. In defence it deals 1, or amoebaCount for an
		/// amoeba core (3 pieces give 3), and flashes the warning. In other phases it deals a tenth
		/// as much. The combo is then reset, and Tic may start the next wave.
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
			Tic();
		}

		public override void CoolTimeout(int padIndex)
		{
			Tic();
		}

		/// <summary>
		/// In attack, each hit adds 1 skill and 1 combo and fires the missile tied to that pad slot
		/// from the pad's screen position. In defence, a normal block gives 2 skill, while a
		/// counter gives 1 and fires the same missile.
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

			//find next time to show pad.
			if (ingameManager.timeStop == false)
			{
				Tic();
			}			
		}

		public override float GetTicInterval()
		{
			return (float)monsterPhaseData.ticInterval;
		}

		/// <summary>
		/// Chooses how many pads to show and puts them on random free, spawnable cells. Only the
		/// first FastPad entry in skillOpt is used, thanks to the break, and each active
		/// skill_icon_29 skill raises both min and max by its buffEffectStat.
		/// </summary>
		private void ShowPad()
		{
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
			int appearPadCount = Random.Range(Mathf.Min(minPad, monsterPhaseData.maxShowPad), Mathf.Min(maxPad + 1, monsterPhaseData.maxShowPad + 1));

			List<int> candidatePadPosition = new List<int>();
			for (int row = 0; row < monsterPhaseData.gridRowCount; ++row)
			{
				for (int column = 0; column < monsterPhaseData.gridColumnCount; ++column)
				{
					// Cells always use a stride of 6, even when gridColumnCount is smaller, so a
					// narrow grid uses the left part of each row.
					if (!ingameManager.padsList[column + row * 6].IsLive()
					    && ingameManager.CheckPossiblePadSpwanPosition(CombatPlayManager.GetPadPositionByIndex(column + row * 6)))
					{
						candidatePadPosition.Add(column + row * 6);
					}
				}
			}

			// Each pick is taken out of the candidates so no cell is used twice. The loop ends
			// early if free cells run out. The forecast time gets jitter from minAdjustValue to
			// maxAdjustValue, and the appear time gets the delay jitter.
			for (; appearPadCount > 0 && candidatePadPosition.Count > 0; appearPadCount--)
			{
				int index = Random.Range(0, candidatePadPosition.Count);
				ingameManager.padsList[candidatePadPosition[index]].Selected(CombatPlayManager.GetPadPositionByIndex(candidatePadPosition[index]), IsCritical(), FindSpecialPadId(), monsterPhaseData.GetPhaseType(),
				                                                             (float)monsterPhaseData.padForecastTime + Random.Range((float)monsterPhaseData.minAdjustValue, (float)monsterPhaseData.maxAdjustValue),
				                                                             (float)monsterPhaseData.padAppearTime + Random.Range((float)monsterPhaseData.delayMinAdjustValue, (float)monsterPhaseData.delayMaxAdjustValue));
				candidatePadPosition.RemoveAt(index);
			}
		}
	}
}
