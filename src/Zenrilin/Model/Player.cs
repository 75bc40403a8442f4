/*
 * Models the player's profile: level, tier, the currencies tune, essence, nep and gatchar point
 * with their caps, progress counters, and unlock state. Derived properties compute fill
 * percentages and remaining capacity from current and max values. Helper methods check, test and
 * add to a currency chosen by MoneyType, and any unsupported type throws.
 */
namespace Zenrilin.Model {
	using Zenrilin;
	using System;
	using System.Collections.Generic; 
	
	public class Player {
		
		public int playerNum { get; set;}
		public string nickname { get; set;}
		public int level { get; set;}
		public int tier { get; set;}
		public int xp { get; set;}
		public int levelXp { get; set;}
		public int levelupRemainXp { get; set;}
		public int levelupProgressRate { get; set;}
		public int nep { get; set;}
		public int tune { get; set;}
		public int essence { get; set;}
		public int gatcharPoint { get; set;}
		
		/// <summary>
		/// The result is truncated toward zero; for example, tune 33 of maxTune 200 gives 16.5,
		/// reported as 16. A non-positive cap returns 0 instead of dividing by zero.
		/// </summary>
		public int tunePercent
		{
			get {
				return (maxTune <= 0) ? 0 : (int) (((float) tune / (float) maxTune) * 100F);
			}
		}
		
		/// <summary>
		/// Same rule as tunePercent, applied to essence and maxEssence.
		/// </summary>
		public int essencePercent
		{
			get {
				return (maxEssence <= 0) ? 0 : (int) (((float) essence / (float) maxEssence) * 100F);
			}
		}
		public int gatcharMileage { get; set;}
		public int maxTune { get; set;}
		public int maxEssence { get; set;}
		public int maxGatcharPoint { get; set;}
		public int baseHp { get; set;}
		public int maxFriend { get; set;}
		public int maxDeckCost { get; set;}
		public bool tierUpEnable { get; set;}
		public bool maxLevel { get; set;}
		public int tierUpCost { get; set;}
		public int maxYardTune { get; set;}
		public int maxYardEssence { get; set;}
		public int maxYardGatcharPoint { get; set;}
		public List<YardProductivity> yardProductivityies { get; set;}
		public int totalCollectedMonster { get; set;}
		public int totalRaidPlay { get; set;}
		public int totalStagePlay { get; set;}
		public int totalStageClear { get; set;}
		public int nextTierMaxTune { get; set;}
		public int nextTierMaxEssence { get; set;}
		public Theme nextTierNewTheme { get; set;}
		
		/// <summary>
		/// Becomes negative when tune exceeds maxTune, because nothing clamps the result; the same
		/// holds for the two properties below.
		/// </summary>
		public int remainTuneCapacity
		{
			get {
				return maxTune - tune;
			}
		}
		
		public int remainEssenceCapacity
		{
			get {
				return maxEssence - essence;
			}
		}
		
		public int remainGachaCapacity
		{
			get {
				return maxGatcharPoint - gatcharPoint;
			}
		}
		public List<int> playerRemoveAdvices;
		/// <summary>
		/// Starts at 20 until deserialised data overwrites it.
		/// </summary>
		public int gemInventorySlot = 20;
		
		public int baseAttackPower;
		public int recentThemeNum;
		public int recentStageNum;
		public bool needConfirmAchievement;
		public bool needConfirmDailyMission;
		
		public UserStatus status;
		public TutorialStatus tutorialStatus;
		
		/// <summary>
		/// Maps the tutorial step to the scene to load. Any status other than the three listed
		/// falls back to main.
		/// </summary>
		public string TutorialSceneName {
			get {
				switch (tutorialStatus) {
				case TutorialStatus.COMBAT:
					return "ingame";
				case TutorialStatus.YARD:
					return "main";
				case TutorialStatus.GATCHAR:
					return "gacha";
				default:
					return "main";
				}
			}
		}
		
		public string sid;
		public short yardTier;
		public int usableCombatDeckCount;
		public int lastUseCombatDeckNum;
		public short inventorySlot;
		public int unlockThemeNum;
		public int unlockStageNum;
		public int unlockThemeNumToEffectStage;
		public int unlockHardThemeNum;
		public int unlockHardStageNum;
		public short ownedMonsterCount;
		public int reviveCount;
		public bool costUp;

		/// <summary>
		/// Only tune, essence and gatchar point have a cap checked here, and reaching the cap
		/// counts as full. NEP or any other type throws.
		/// </summary>
		public bool HasFullMoney(MoneyType type) {
			switch(type) {
				case MoneyType.TUNE:
					return this.tune >= this.maxTune;
				case MoneyType.ESSENCE:
					return this.essence >= this.maxEssence;
				case MoneyType.GATCHAR_POINT:
					return this.gatcharPoint >= this.maxGatcharPoint;
				default:
					throw new Exception("not implements");
			}
		}

		/// <summary>
		/// Each check is current amount &gt;= price, so a price of zero or less is always
		/// affordable. Any type other than the four listed throws.
		/// </summary>
		public bool HasMoney(MoneyType type, int price) {
			switch(type) {
				case MoneyType.TUNE:
					return this.tune >= price;
				case MoneyType.ESSENCE:
					return this.essence >= price;
				case MoneyType.NEP:
					return this.nep >= price;
				case MoneyType.GATCHAR_POINT:
					return this.gatcharPoint >= price;
				default:
					throw new Exception("not implements");
			}
		}

		public const int playerMaxLevel = 50;

		/// <summary>
		/// Adds price to the chosen currency and returns the new total, so a negative price
		/// subtracts. No cap or floor is applied, so maxTune and the other caps can be exceeded.
		/// </summary>
		public int TakTakMoney(MoneyType type, int price) {
			switch(type) {
				case MoneyType.TUNE:
					return tune += price;
				case MoneyType.ESSENCE:
					return essence += price;
				case MoneyType.NEP:
					return nep += price;
				case MoneyType.GATCHAR_POINT:
					return gatcharPoint += price;
				default:
					throw new Exception("not implements");
			}		
		}
		
		/// <summary>
		/// Compares against playerMaxLevel, so level 50 or higher counts as reached.
		/// </summary>
		public bool ReachMaxLevel() {
			return this.level >= playerMaxLevel;
		}

	}
	
}
