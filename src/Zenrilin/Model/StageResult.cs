/*
 * Identifies one stage play and holds a result array that starts as three false entries.
 */
namespace Zenrilin.Model
{
	public class StageResult
	{
		public int stageNum;
		public long stagePlayNum;
		public int themeNum;
		public bool[] result = new bool[3];
		
		public StageResult(int themeNum, int stageNum, long stagePlayNum) {
			this.themeNum = themeNum;
			this.stageNum = stageNum;
			this.stagePlayNum = stagePlayNum;
		}
	}
}
