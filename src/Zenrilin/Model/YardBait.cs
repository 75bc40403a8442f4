/*
 * Describes a bait a yard can produce: run time, output and the player's owned amount, the monster
 * it affects, up to three worker monsters each with collected and owned flags, and the themes it
 * affects. It also carries tier requirements and production flags.
 */
namespace Zenrilin.Model {
	using System.Collections.Generic;
	using Zenrilin;
	
	
	public class YardBait {
		
		public int baitNum;
		
		/// <summary>
		/// Held directly as the BaitType enum, unlike BaitProduct, which keeps a string.
		/// </summary>
		public BaitType baitType;
		
		public string baitName;
		
		public string baitDescription;
		
		public int runHour;
		
		public int productionAmount;
		
		public int playerOwnedAmount;
		
		public bool effectiveMonsterCollected;
		
		public MonsterCollectionData effectiveMonster;
		
		public bool effectiveMonsterOwned;
		
		public bool firstWorkerMonsterCollected;
		
		public Monster firstWorkerMonster;

		public bool firstWorkerMonsterOwned;
		
		public bool secondWorkerMonsterCollected;
		
		public Monster secondWorkerMonster;
		
		public bool secondWorkerMonsterOwned;
		
		public bool thirdWorkerMonsterCollected;
		
		public Monster thirdWorkerMonster;
		
		public bool thirdWorkerMonsterOwned;
		
		public List<ThemeStageInfo> effectThemes;
		
		public bool doubleProduct;
		
		public bool possibleProduct;
		
		public int minTier;
		
		public BaitShowType baitShowType;
		
		public bool unlockTier;
	}
}
