using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class PlayerDailyMission
	{
		/// <summary>
		/// Kept as object because the server number's type varies; longNum converts it.
		/// </summary>
		public object num;
		public long longNum
		{
			get { return Convert.ToInt64(num); }
		}
		public short missionId;	//미션 번호
		public MissionStatus status; //미션 상태
		public MissionType type; //missionType(DAILY, GROW)
		public MissionDisplyType displayType; //console에 노출되는 displyType(COMBAT, COLLECT)
		public string name; //미션 명
		public string description; //미션설명
		public short rewardPoint;	//미션 획득 포인트
		public short performCount;	//수행해야하는 횟수
		public short clearCount;	//클리어한 횟수
		/// <summary>
		/// Mission type arrives wrapped as StructWrapper.
		/// </summary>
		public StructWrapper<CombatDailyMissionType> combatDailyMissionType;
		public int iconNum;	//미션아이콘 number
		public int themeNum;
		public int stageNum;
		public List<MonsterCollectionData> missionMonsters; //컬렉션에서 수집해야하는 실제 몬스터 object
		public Bait bait;
	}
}
