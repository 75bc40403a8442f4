using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Normal and time attack stages of one theme.
	/// </summary>
	public class StageListContainer
	{
		public List<Stage> stages; //테마 스테이지 리스트
		public List<Stage> hardStages;//타임어택 스테이지 리스트
		public Theme theme;
		public bool hardOpen;
		public bool possibleCombat;
		public int remainDailyMissionCount;
	}
}
