/*
 * Wraps one CombatResultForApi with last, num, id, width and a checksum string.
 */
namespace Zenrilin.Model
{
	public class RaidCombatResult
	{
		public int last;
		public int num;
		public int id;
		public int width;
		public string checkSum;
		public CombatResultForApi combatResult;
	}

	/// <summary>
	/// Same fields as CombatCalculateForm, but theme, stage and pad counts are short, so each must
	/// stay within -32768 to 32767.
	/// </summary>
	public class CombatResultForApi
	{
		public short themeNum;
		public short stageNum;
		public long stagePlayNum;
		public int score;
		public double clearTime;
		public short appearPadCount;
		public short successPadCount;
		public short maxCombo;
		public short failCount;
		public short attackPadCount;
		public short defencePadCount;
		public short multiTouchPadCount;
		public short slicePadCount;
		public double averagePadClearTime;
		public string cs;
	}
}
