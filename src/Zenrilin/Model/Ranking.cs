/*
 * One ranking row: player, nickname, rank, score, level, play time, creation time and revive
 * count.
 */
namespace Zenrilin.Model
{
	public class Ranking
	{
		public int playerNum;
		public string nickname; 
		public int rank;
		public int score;
		public short level;
		public double playTime;
		public long createDtm;
		public int reviveCount;
	}
}
