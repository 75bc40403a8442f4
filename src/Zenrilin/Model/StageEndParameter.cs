/*
 * Stage end report: play number, per-turn results, checksum and score.
 */
namespace Zenrilin.Model
{
	public class StageEndParameter
	{
		public short themeNum;
		public short stageNum;
		public long stagePlayNum;
		public bool[] turnResults;
		public string checkSum;
		public int score;
	}
}
