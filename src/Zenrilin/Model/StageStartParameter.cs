/*
 * Stage start choices: theme, stage, bait and deck numbers, hard mode, four item flags and the
 * previous play number.
 */
namespace Zenrilin.Model
{
	public class StageStartParameter
	{
		public short themeNum;
		public short stageNum;
		public short baitNum;
		public short combatDeckNum;
		public bool hard;
		public bool power;
		public bool hp;
		public bool shield;
		public bool time;
		public long prevStagePlayNum;
	}
}
