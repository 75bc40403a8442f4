/*
 * Holds achievement data from the server: a player's cleared and uncleared achievements, per-level
 * details for each, and rewards not yet confirmed. Reward and view types arrive as strings and are
 * parsed into enums each time a property is read.
 */
using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class AchievementInfo
	{
		public List<Achievement> clearedAchievements;
		public List<Achievement> unClearedAchievements;
	}
	
	public class Achievement
	{
		public short num;
		public string rewardMoneyType;
		public int rewardAmount;
		public short clearedCount;
		public short accumulateCount;
		public short level;
		public bool achieved;
		public bool almostComplete;
		public List<AchievementDetail> achievementDetails;
		public string viewType;
		public string name;
		public string description;
		public short iconNum;
		
		public MoneyType RewardMoneyType {
			// Parses on every read. Text that names no MoneyType member throws ArgumentException,
			// and null throws ArgumentNullException.
			get { return (MoneyType)Enum.Parse(typeof(MoneyType), rewardMoneyType); }
		}
		public AchievementViewType ViewType {
			get { return (AchievementViewType)Enum.Parse(typeof(AchievementViewType), viewType); }
		}
	}
	
	public class AchievementDetail
	{
		public short num;
		public short level;
		public short clearCount;
		public string rewardMoneyType;
		public int rewardAmount;
		public bool achieved;
		
		public MoneyType RewardMoneyType {
			get { return (MoneyType)Enum.Parse(typeof(MoneyType), rewardMoneyType); }
		}
	}
	
	public class UnConfirmAchievement
	{
		public int rewardNum;
		public short achievementNum;
		public string rewardMoneyType;
		public int rewardAmount;
		public short level;
		public string name;
		
		public MoneyType RewardMoneyType {
			get { return (MoneyType)Enum.Parse(typeof(MoneyType), rewardMoneyType); }
		}
	}
}
