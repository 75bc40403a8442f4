using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Result of one stage or run: the pad counts, times, combo and score for the result screens,
	/// the stage report and the smart advice. The figures are kept per enemy (a record);
	/// SetResultNext starts the record of the next enemy. The (int startIndex) forms sum the ten
	/// records from startIndex (one result sheet of the essence dungeon); the plain forms sum
	/// every record. The max combo goes through the integrity store given to Init.
	/// </summary>
	public class CombatResult
	{
		// Score per second of combat time left over.
		private const int TIME_SCORE_PER_SECOND = 100;
		private const int RECORDS_PER_SHEET = 10;

		private class Record
		{
			public float maxCombatTime;
			public float realCombatTime;
			public int allPadCount;
			public int clearPadCount;
			public float clearPadTime;
			public int failCount;
			public int maxComboCount;
			public int offencePadClearCount;
			public int defencePadClearCount;
			public int multiTouchPadClearCount;
			public int slicePadClearCount;
		}

		public int themeNum;
		public int stageNum;
		public bool hard;
		public bool baitUsed;
		public bool giveUp;
		public bool reStage;
		public bool levelUp;
		public bool maxCostIncrease;
		public bool isFailToGetTarget;

		public List<PlayerDailyMission> dailyMission = new List<PlayerDailyMission>();
		public List<Enemy> enemies = new List<Enemy>();

		private CombatIntegrity integrity;
		private List<Record> records = new List<Record>() { new Record() };
		private bool winning;
		private int retryCount;
		private int[] exp = new int[3];

		public void Init(CombatIntegrity integrity)
		{
			this.integrity = integrity;
			records = new List<Record>() { new Record() };
			winning = false;
			exp = new int[3];
			dailyMission = new List<PlayerDailyMission>();
			enemies = new List<Enemy>();
		}

		private Record Current
		{
			get { return records[records.Count - 1]; }
		}

		private List<Record> Sheet(int startIndex)
		{
			List<Record> sheet = new List<Record>();
			for (int i = startIndex; i < startIndex + RECORDS_PER_SHEET && i < records.Count; i++)
			{
				sheet.Add(records[i]);
			}
			return sheet;
		}

		public void SetResultNext()
		{
			records.Add(new Record());
		}

		public void Win()
		{
			winning = true;
		}

		public bool IsWinning()
		{
			return winning;
		}

		public void AddRetryCount()
		{
			retryCount++;
		}

		public int GetRetryCount()
		{
			return retryCount;
		}

		public void SetMaxCombatTime(float time)
		{
			Current.maxCombatTime = time;
		}

		public void AddRealCombatTime(float time)
		{
			Current.realCombatTime += time;
		}

		public float GetRealCombatTime()
		{
			return RealCombatTime(records);
		}

		public float GetRealCombatTime(int startIndex)
		{
			return RealCombatTime(Sheet(startIndex));
		}

		private float RealCombatTime(List<Record> list)
		{
			float time = 0f;
			foreach (Record record in list)
			{
				time += record.realCombatTime;
			}
			return time;
		}

		public void AddAllPadCount()
		{
			Current.allPadCount++;
		}

		public int GetAllPadCount()
		{
			return AllPadCount(records);
		}

		public int GetAllPadCount(int startIndex)
		{
			return AllPadCount(Sheet(startIndex));
		}

		private int AllPadCount(List<Record> list)
		{
			int count = 0;
			foreach (Record record in list)
			{
				count += record.allPadCount;
			}
			return count;
		}

		public void AddClearPadCount()
		{
			Current.clearPadCount++;
		}

		public int GetClearPadCount()
		{
			return ClearPadCount(records);
		}

		public int GetClearPadCount(int startIndex)
		{
			return ClearPadCount(Sheet(startIndex));
		}

		private int ClearPadCount(List<Record> list)
		{
			int count = 0;
			foreach (Record record in list)
			{
				count += record.clearPadCount;
			}
			return count;
		}

		public void AddClearPadTime(float time)
		{
			Current.clearPadTime += time;
		}

		/// <summary>
		/// Mean time from a pad's appearance to its clearing; 0 with no pad cleared.
		/// </summary>
		public float GetPadClearTimeAverage()
		{
			return PadClearTimeAverage(records);
		}

		public float GetPadClearTimeAverage(int startIndex)
		{
			return PadClearTimeAverage(Sheet(startIndex));
		}

		private float PadClearTimeAverage(List<Record> list)
		{
			float time = 0f;
			foreach (Record record in list)
			{
				time += record.clearPadTime;
			}
			int count = ClearPadCount(list);
			return count == 0 ? 0f : time / count;
		}

		public void AddFailCount()
		{
			Current.failCount++;
		}

		public int GetFailCount()
		{
			return FailCount(records);
		}

		public int GetFailCount(int startIndex)
		{
			return FailCount(Sheet(startIndex));
		}

		private int FailCount(List<Record> list)
		{
			int count = 0;
			foreach (Record record in list)
			{
				count += record.failCount;
			}
			return count;
		}

		public void AddOffencePadClearCount()
		{
			Current.offencePadClearCount++;
		}

		public int GetOffencePadClearCount()
		{
			int count = 0;
			foreach (Record record in records)
			{
				count += record.offencePadClearCount;
			}
			return count;
		}

		public void AddDefencePadClearCount()
		{
			Current.defencePadClearCount++;
		}

		public int GetDefencePadClearCount()
		{
			int count = 0;
			foreach (Record record in records)
			{
				count += record.defencePadClearCount;
			}
			return count;
		}

		public void AddMultiTouchClearCount()
		{
			Current.multiTouchPadClearCount++;
		}

		public int GetMultiTouchPadClearCount()
		{
			int count = 0;
			foreach (Record record in records)
			{
				count += record.multiTouchPadClearCount;
			}
			return count;
		}

		public void AddSlicePadClearCount()
		{
			Current.slicePadClearCount++;
		}

		public int GetSlicePadClearCount()
		{
			int count = 0;
			foreach (Record record in records)
			{
				count += record.slicePadClearCount;
			}
			return count;
		}

		/// <summary>
		/// Keeps the highest combo of the current record. The change goes through the integrity
		/// store, under one key per record.
		/// </summary>
		public void SetMaxComboCount(int comboCount)
		{
			if (comboCount > Current.maxComboCount && integrity.IsIntegrityValue("MC" + (records.Count - 1), Current.maxComboCount, comboCount))
			{
				Current.maxComboCount = comboCount;
			}
		}

		public int GetMaxComboCount()
		{
			return MaxComboCount(0, records.Count);
		}

		public int GetMaxComboCount(int startIndex)
		{
			return MaxComboCount(startIndex, RECORDS_PER_SHEET);
		}

		/// <summary>
		/// A record whose max combo fails the integrity check counts as 0.
		/// </summary>
		private int MaxComboCount(int startIndex, int count)
		{
			int maxCombo = 0;
			for (int i = startIndex; i < startIndex + count && i < records.Count; i++)
			{
				int combo = records[i].maxComboCount;
				if (integrity != null && !integrity.IsRightValue("MC" + i, combo))
				{
					combo = 0;
				}
				maxCombo = Math.Max(maxCombo, combo);
			}
			return maxCombo;
		}

		/// <summary>
		/// Base score: the combat time left over, per second. It is negative when the fight ran
		/// into bonus time.
		/// </summary>
		public int GetTimeBonusScore()
		{
			return TimeBonusScore(records);
		}

		public int GetTimeBonusScore(int startIndex)
		{
			return TimeBonusScore(Sheet(startIndex));
		}

		private int TimeBonusScore(List<Record> list)
		{
			float leftTime = 0f;
			foreach (Record record in list)
			{
				leftTime += record.maxCombatTime - record.realCombatTime;
			}
			return (int)(leftTime * TIME_SCORE_PER_SECOND);
		}

		/// <summary>
		/// Combo bonus as a rate: one percent per combo of the max combo (0.12 for 12 combos).
		/// </summary>
		public float GetComboBonusScoreRate()
		{
			return GetMaxComboCount() / 100f;
		}

		public float GetComboBonusScoreRate(int startIndex)
		{
			return GetMaxComboCount(startIndex) / 100f;
		}

		/// <summary>
		/// Clear bonus in percent: the share of the pads that were cleared, to one decimal.
		/// </summary>
		public float GetClearBonusScoreRate()
		{
			return ClearBonusScoreRate(records);
		}

		public float GetClearBonusScoreRate(int startIndex)
		{
			return ClearBonusScoreRate(Sheet(startIndex));
		}

		private float ClearBonusScoreRate(List<Record> list)
		{
			int allPadCount = AllPadCount(list);
			if (allPadCount == 0)
			{
				return 0f;
			}
			return (float)Math.Round(ClearPadCount(list) * 100.0 / allPadCount, 1);
		}

		/// <summary>
		/// Base score raised by the combo and clear bonuses.
		/// </summary>
		public int GetScoreSum()
		{
			return (int)(GetTimeBonusScore() * (1f + GetComboBonusScoreRate() + GetClearBonusScoreRate() / 100f));
		}

		public int GetScoreSum(int startIndex)
		{
			return (int)(GetTimeBonusScore(startIndex) * (1f + GetComboBonusScoreRate(startIndex) + GetClearBonusScoreRate(startIndex) / 100f));
		}

		/// <summary>
		/// XP gained by the monster of deck slot turn (0 to 2).
		/// </summary>
		public void SetExp(int turn, int xp)
		{
			exp[turn] = xp;
		}

		public int GetExp()
		{
			int sum = 0;
			foreach (int xp in exp)
			{
				sum += xp;
			}
			return sum;
		}

		public void AddDailyMission(PlayerDailyMission mission)
		{
			dailyMission.Add(mission);
		}

		/// <summary>
		/// Marks a running combat mission complete once the count of this fight, added to the
		/// count done before, reaches the mission's count.
		/// </summary>
		public void CheckMissionComplete()
		{
			foreach (PlayerDailyMission mission in dailyMission)
			{
				if (mission.status != MissionStatus.PERFORM)
				{
					continue;
				}

				int count = 0;
				switch (mission.combatDailyMissionType.value)
				{
					case CombatDailyMissionType.ATTACK_PAD:
						count = GetOffencePadClearCount();
						break;
					case CombatDailyMissionType.DEFENCE_PAD:
						count = GetDefencePadClearCount();
						break;
					case CombatDailyMissionType.MAX_COMBO_COUNT:
						count = GetMaxComboCount();
						break;
					case CombatDailyMissionType.MULTI_TOUCH_PAD:
						count = GetMultiTouchPadClearCount();
						break;
					case CombatDailyMissionType.SLICE_PAD:
						count = GetSlicePadClearCount();
						break;
				}

				if (mission.clearCount + count >= mission.performCount)
				{
					mission.status = MissionStatus.COMPLETE;
				}
			}
		}
	}
}
