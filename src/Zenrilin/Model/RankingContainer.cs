/*
 * A ranking list with the player's own rank, score, level, play counts and predicted essence
 * reward.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class RankingContainer
	{
		public List<Ranking> rankings;
		public int possiblePlayCount;
		public int maxPlayCount;
		public int myRank;
		public RankType myRankType;
		public int scrore;
		public short level;
		public int predictRewardEssence;
		public double playTime;
		public bool possibleCombat;
	}
}
