/*
 * Summary statistics for a player: play and collection counts, per-second productivity for tune,
 * essence and gatchar point in base, buffed and skilled forms, and tier-up details.
 */
namespace Zenrilin.Model {
	
	using System.Collections.Generic;
	using Zenrilin;
	
	
	public class PlayerInfo {
		
		public int captureMonsterCount;
		public int stagePlayCount;
		public int stageClearCount;
		public int ownedMonsterCount;
		public double tuneProductivityPerSec;
		public double tuneProductivityPerSecByBuffed;
		public double essenceProductivityPerSec;
		public double essenceProductivityPerSecByBuffed;
		public double gatcharPointProductivityPerSec;
		public double gatcharPointProductivityPerSecByBuffed;
		public double tuneProductivityPerSecBySkilled;
		public double essenceProductivityPerSecBySkilled;
		public double gatcharPointProductivityPerSecBySkilled;
		/// <summary>
		/// These four dictionaries count monsters keyed by grade, rarity, level and type, with the
		/// keys given as strings rather than enums.
		/// </summary>
		public Dictionary<string, int> monsterGradeCount;
		public Dictionary<string, int> monsterRarityCount;
		public Dictionary<string, int> monsterLevelCount;
		public Dictionary<string, int> monsterTypeCount;
		public bool tierUp;
		public int nextTierMaxTune;
		public int nextTierEssenceTune;
		public int tierUpCost;
		public MoneyType tierUpMoneyType;
		public string openThemeName;
	}
}
