/*
 * Reports one essence dungeon play, keyed by playNum and level, with score, play time, pad counts
 * by kind, combo and failures.
 */
namespace Zenrilin.Model
{
	public class EssenceDungeonCombatResult
	{
		public long playNum;
		public short level;
		public int score;
		public string cs;
		public double playTime;
		public int appearPadCount;
		public int successPadCount;
		public int maxCombo;
		public int failCount;
		public int attackPadCount;
		public int defencePadCount;
		public int multiTouchPadCount;
		public int slicePadCount;
		public double averagePadClearTime;
	}
}
