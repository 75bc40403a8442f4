using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Reward list for one mission grade, with neighbour grade flags.
	/// </summary>
	public class DailyMissionRewardResult
	{
		public List<DailyMissionReward> dailyMissionRewards;	//보상 리스트
		public short missionGrade;
		public short maxRewardPoint;
		public short rewardPoint;
		public bool prevGradeMission;	//이전 단계가 있느냐
		public bool nextGradeMission;	//다음 단계가 있느냐
	}
}
