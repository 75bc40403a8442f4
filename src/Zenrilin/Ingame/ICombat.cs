/*
 * Abstract base shared by the pad-spawning strategies. It holds the manager, the phase data and
 * the crit rates, and declares the Tic, timeout, click and interval callbacks each strategy must
 * supply. It also gives shared helpers: the weighted roll for a special pad type, the crit roll,
 * the miss penalty, state changes applied to every pad at once, and getters over the phase data.
 * Init must run before FindSpecialPadId, because Init rolls the special-4 rate that the roll uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public abstract class ICombat
	{
		public CombatPlayManager ingameManager { get; set; }

		protected MonsterPhaseData monsterPhaseData;
		public virtual void Init(MonsterPhaseData monsterPhaseData, float playerCriticalRate, float enemyCriticlRate, float enemyCriticalFactor, float playerCriticalFactor, CombatPlayManager manager)
		{
			// The special-4 rate is drawn once for each Init from the phase's min and max, so it
			// stays fixed for that phase.
			currentSpecial4Rate = UnityEngine.Random.Range((float)monsterPhaseData.specialPad4AppearMinRate, (float)monsterPhaseData.specialPad4AppearMaxRate);
		}

		//use for pattern compare
		public int Comparison(Pad p1, Pad p2)
		{
			// Sorts pads from top to bottom (larger y first), and within a row from left to right.
			if (p1.transform.localPosition.y > p2.transform.localPosition.y)
			{
				return -1;
			}
			else if (p1.transform.localPosition.y < p2.transform.localPosition.y)
			{
				return 1;
			}
			else
	        {
	            if (p1.transform.localPosition.x < p2.transform.localPosition.x)
	            {
	                return -1;
	            }
	            return 1;
	        }
		}

		public void SetPadIndex()
		{
			// Tags each pad with its place in padsList, so a pad's mIndex matches the slot index
			// used by the strategies.
			for (int i = 0; i < ingameManager.padsList.Count; i++)
			{
				ingameManager.padsList[i].mIndex = i;
			}
		}

		protected float enemyCriticalRate;
		protected float enemyCriticalFactor;
		protected float playerCriticalRate;
		protected float playerCriticalFactor;

		//maybe 0
		protected float currentSpecial4Rate;	//current rate is about game play

		//get current monster combat data
		public MonsterPhaseData GetMonsterPhaseData()
		{
			return this.monsterPhaseData;
		}

		public abstract void Tic();
		public abstract void DelayTimeout(int padIndex, bool isCritical);
		public abstract void CoolTimeout(int padIndex);
		public abstract void Clicked(int padIndex, bool isCritical, bool isCounter);
		public abstract float GetTicInterval();

		//MonsterPhaseData getter
		public int GetMinSpecialPad3PopCount()
		{
			return monsterPhaseData.dividePadMinCount;
		}
		public int GetMaxSpecialPad3PopCount()
		{
			return monsterPhaseData.dividePadMaxCount;
		}
		public int GetAmoebaPieceCount()
		{
			// With a positive minimum, the piece count is uniform over min..max with both ends
			// included. Otherwise it is always 2.
			return monsterPhaseData.dividePadMinDivideCount > 0 ? UnityEngine.Random.Range(monsterPhaseData.dividePadMinDivideCount, monsterPhaseData.dividePadMaxDivideCount + 1) : 2;

		}
		public int GetMinSpecialPad5PopCount()
		{
			return monsterPhaseData.specialPad5AppearMinCount;
		}
		public int GetMaxSpecialPad5PopCount()
		{
			return monsterPhaseData.specialPad5AppearMaxCount;
		}

		public void Destory()
		{
			foreach (Pad tempPad in ingameManager.padsList)
			{
				tempPad.EndBreak();
			}
		}

		public void MissTouch(bool isCritical)
		{
			// Only these manager types shake the 3D camera. The damage below happens for every
			// manager.
			if ((ingameManager is IngameManager) || (ingameManager is EssenceDungeonManager))
			{
				ingameManager.camera3D.GetComponent<CameraShake>().Shaking();
			}

			// The miss penalty is 1 in attack and 0.1 otherwise, the opposite of the timeout rule
			// in the strategies.
			if (ingameManager.combatStat.GetCurrentPhase() == Phase.ATTACK)
			{
				ingameManager.DamageToPlayer(isCritical, 1);
			}
			else
			{
				ingameManager.DamageToPlayer(isCritical, 0.1f);
			}

			ingameManager.InitComboCount();
			ingameManager.PlaySoundPlayerHit();
		}

		public void ChangePadStatusToNone()
		{
			foreach (Pad tempPad in ingameManager.padsList)
			{
				tempPad.ChangePadStatusToNone();
			}
		}

		public void ChangePadStatusToBefore()
		{
			foreach (Pad tempPad in ingameManager.padsList)
			{
				tempPad.ChangePadStatusToBefore();
			}
		}

		public int GetMultiTouchCount()
		{
			// The max is raised by one, so the int Random.Range includes multiTouchMaxCount.
			return UnityEngine.Random.Range(monsterPhaseData.multiTouchMinCount, monsterPhaseData.multiTouchMaxCount + 1);
		}

		public bool IsExistActivatePad()
		{
			foreach (Pad tempPad in ingameManager.padsList)
			{
				if (tempPad.IsLive() == true)
				{
					return true;
				}
			}
			return false;
		}

		public int GetLivePadCount()
		{
			int liveCount = 0;
			foreach (Pad tempPad in ingameManager.padsList)
			{
				if (tempPad.IsLive() == true)
				{
					liveCount++;
				}
			}
			return liveCount;
		}

		/// <summary>
		/// Rolls one number in [0,1] against running totals of the six special pad rates and
		/// returns the id for the band it falls in, or 0 for a normal pad. For example, rates 0.1,
		/// 0.1, 0.05, 0.2, 0 and 0.05 give limits 0.1, 0.2, 0.25, 0.45, 0.45 and 0.5. A roll of 0.3
		/// picks special 4, and 0.7 gives 0.
		/// </summary>
		protected int FindSpecialPadId()
		{
			int padId = 0;
			float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);

			List<double> appearPercents = new List<double>();
			appearPercents.Add(monsterPhaseData.specialPad1AppearRate );
			appearPercents.Add(monsterPhaseData.specialPad1AppearRate + monsterPhaseData.specialPad2AppearRate );
			appearPercents.Add(monsterPhaseData.specialPad1AppearRate + monsterPhaseData.specialPad2AppearRate + ingameManager.amoebaAppearRate);
			appearPercents.Add(monsterPhaseData.specialPad1AppearRate + monsterPhaseData.specialPad2AppearRate + ingameManager.amoebaAppearRate + currentSpecial4Rate);
			appearPercents.Add(monsterPhaseData.specialPad1AppearRate + monsterPhaseData.specialPad2AppearRate + ingameManager.amoebaAppearRate + currentSpecial4Rate + ingameManager.movingPadAppearRate);
			appearPercents.Add(monsterPhaseData.specialPad1AppearRate + monsterPhaseData.specialPad2AppearRate + ingameManager.amoebaAppearRate + currentSpecial4Rate + ingameManager.movingPadAppearRate + monsterPhaseData.specialPad6AppearRate);
			
			if (randomValue < appearPercents[0])
			{
				// pad strength, destroy task will be created at start
				padId = monsterPhaseData.specialPad1Id;
			}
			else if (appearPercents[0] < randomValue && randomValue < appearPercents[1 ])
			{
				// pad frozen will be created which has weak resource
				padId = monsterPhaseData.specialPad2Id;
			}
			else if (appearPercents[1] < randomValue && randomValue < appearPercents[2] )
			{
				// Amoeba Pad 생성
				// 마리수 조절   
				if (ingameManager.amoebaPopCount < monsterPhaseData.dividePadMaxCount)
				{
					padId = 3;
					ingameManager.amoebaPopCount++;
				}
			}
			else if(appearPercents[2] < randomValue && randomValue < appearPercents[3] )
			{
				// pad will be concealed
				padId = monsterPhaseData.specialPad4Id;
			}
			else if(appearPercents[3]  < randomValue && randomValue < appearPercents[4] )
			{
				// The moving pad has a cap too: once movingPadPopCount hits
				// specialPad5AppearMaxCount, this band gives a normal pad.
				if (ingameManager.movingPadPopCount < monsterPhaseData.specialPad5AppearMaxCount)
				{
					// 이동 패드는 별도로 체크하지 않고.. 출현.. 그냥 여부 만 체크
					padId = monsterPhaseData.specialPad5Id;
					ingameManager.movingPadPopCount++;
				}
			}
			else if(appearPercents[4]  < randomValue && randomValue < appearPercents[5])
			{
				padId = monsterPhaseData.specialPad6Id;
			}


			return padId;
		}

		protected bool IsCritical()
		{
			float randomRate = UnityEngine.Random.Range(0.0f, 1.0f);

			// 치명타 확률 패드 확률
			float rate;
			// Only the attack phase uses the player's crit rate. Any other phase uses a rate of 0.
			if (ingameManager.combatStat.GetCurrentPhase() == Phase.ATTACK)
			{
				rate = playerCriticalRate;
			}
			else
			{
				rate = 0.0f;
			}

			if (rate >= randomRate)
			{
				return true;
			}
			return false;
		}
	}
}
