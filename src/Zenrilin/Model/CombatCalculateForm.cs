/*
 * Groups one stage play's identifiers with its combat statistics: score, clear time, pad counts by
 * kind, combo, failures and the cs string.
 */
namespace Zenrilin.Model
{
	public class CombatCalculateForm
	{
		public int themeNum;
		public int stageNum;
		public long stagePlayNum;
		public int score;
		public double clearTime;
		public int appearPadCount;
		public int successPadCount;
		public int maxCombo;
		public int failCount;
		public int attackPadCount;
		public int defencePadCount;
		public int multiTouchPadCount;
		public int slicePadCount;
		public double averagePadClearTime;
		public string cs;
	}
}
