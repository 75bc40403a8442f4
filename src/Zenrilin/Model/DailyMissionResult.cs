using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Daily mission screen state with current and next rewards.
	/// </summary>
	public class DailyMissionResult
	{
		public List<PlayerDailyMission> playerDailyMissions; //화면에 나타나는 mission리스트
		
		public DailyMissionReward currentReward;	//현재 보상
		public DailyMissionReward nextReward;		//다음 보상
		public List<DailyMissionReward> currentGradeRewards; //현재단계의 리워드 리스트
		
		public bool dailyMissionGradeUp; //일일미션 단계 상승 티켓의 사용 유무
		
		public short missionGrade; //mission 단계
		public short maxRewardPoint;
		public short rewardPoint; //누적되고 있는 점수
		public short missionCount; //미션 개수
		public short remainMissionCount; //남은 미션 개수
		
		public int refreshPrice; //미션 갱신 가격
	}
}
