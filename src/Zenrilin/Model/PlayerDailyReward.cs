/*
 * Describes the daily reward streak with today's, tomorrow's and accumulated rewards. Reward and
 * money types arrive as strings and are parsed into enums on each read.
 */
using System;
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class PlayerDailyReward {
        public short dayCount;
        public short breakDayCount;
        public string rewardType;
        public DailyRewardDetail todayReward;
        public DailyRewardDetail tomorrowReward;
        public DailyRewardDetail accumulateReward;

        public DailyRewardType RewardType {
            get {
                // A null rewardType makes Enum.Parse throw ArgumentNullException, and an unmatched
                // name throws ArgumentException; MoneyType below behaves the same way.
                return (DailyRewardType)System.Enum.Parse(typeof(DailyRewardType), rewardType);
            }
        }
    }

    public class DailyRewardDetail {
        public string moneyType;
        public int amount;
        public MonsterCollectionData monster;

        public MoneyType MoneyType {
            get {
                return (MoneyType)System.Enum.Parse(typeof(MoneyType), moneyType);
            }
        }
    }
}
