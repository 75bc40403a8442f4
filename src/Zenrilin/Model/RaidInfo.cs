/*
 * Snapshot of a raid: join counts, remaining seconds, points, server time, flags, active skill,
 * running status, player history, monster, friend bonus, reward table and rank.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class RaidInfo
	{
		public int activeUserCount;
		public int demandJoinCount;
		public int nowJoinCount;
		public long leftSeconds;
		public int nepPoint;
		public int compCount;
		public long serverTime;
		public bool activeSkill;
		public bool enable;
		public RaidActiveSkill raidActiveSkill;
		public RaidRunningStatus raidRunningStatus;
		public PlayerRaidHistory playerRaidHistory;
		public RaidMonster raidMonster;
		public RaidFriendBonus friendBonus;
		public List<RaidRewardComtable> comTable;
		public RaidRank raidRank;
		public List<PlayerRaidHistory> raidHistories;
	}
}
