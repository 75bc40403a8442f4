/*
 * Carries one combat phase's tuning for a monster: timing values, special pad ids and appearance
 * rates, concurrent and shown pad limits, multi-touch and divide counts, grid size, adjustment
 * ranges, and an ordered list of PatternData. Phase type and combat type are stored as strings and
 * converted to enums only when requested.
 */
namespace Zenrilin.Model {
	
	using Zenrilin;
	using System;
	using System.Collections.Generic;

	using Zenrilin.Support.Excpetion;

	public class MonsterPhaseData
	{
		public int monsterNum;
		/// <summary>
		/// Unlike MonsterData and MonsterBase, this type is held directly as the MonsterType enum
		/// rather than as a string.
		/// </summary>
		public MonsterType monsterType;

		public int phaseOrder;
		public string phaseType;
		public string combatType;

		public double phaseTime;
		public double ticInterval;
		public double timescale;
		public double offset;
		public double phaseInterval;
		public int specialPad1Id;
		public int specialPad2Id;
		public int specialPad4Id;
		public int specialPad5Id;
		public int specialPad6Id;
		public double specialPad1AppearRate;
		public double specialPad2AppearRate;
		public double specialPad4AppearMinRate;
		public double specialPad4AppearMaxRate;
		public int specialPad5AppearMinCount;
		public int specialPad5AppearMaxCount;
		public double specialPad6AppearRate;
		public double padForecastTime;
		public double padAppearTime;
		public double padCoolTime;
		public double padSizeFactor;
		public int minConcurrentPad;
		public int maxConcurrentPad;
		public int maxShowPad;
		public int multiTouchCount;
		public int multiTouchMinCount;
		public int multiTouchMaxCount;
		public int gridColumnCount;
		public int gridRowCount;
		public double minAdjustValue;
		public double maxAdjustValue;
		public double delayMinAdjustValue;
		public double delayMaxAdjustValue;
		public int dividePadMinCount;
		public int dividePadMaxCount;
		public int dividePadMinDivideCount;
		public int dividePadMaxDivideCount;

		public List<PatternData> patternDatas;

		/// <summary>
		/// Returns the first Phase whose name equals the uppercased phaseType. For example, "abc"
		/// is compared as "ABC", so a member named Abc would never match. No match throws
		/// EnumConvertException, and a null phaseType throws NullReferenceException.
		/// </summary>
		public Phase GetPhaseType()
		{
			Phase[] values = (Phase[])Enum.GetValues(typeof(Phase));
			foreach (var phase in values) {
				if (phase.ToString() == this.phaseType.ToUpper()) {
					return phase;
				}
			}
			throw new EnumConvertException();
		}

		/// <summary>
		/// Same lookup as GetPhaseType, over CombatType using combatType.
		/// </summary>
		public CombatType GetCombatType()
		{
			CombatType[] values = (CombatType[])Enum.GetValues(typeof(CombatType));
			foreach (var phase in values) {
				if (phase.ToString() == this.combatType.ToUpper()) {
					return phase;
				}
			}
			throw new EnumConvertException();
		}
	}
	
}
