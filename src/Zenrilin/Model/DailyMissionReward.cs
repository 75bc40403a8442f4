/*
 * One reward tier: grade, required points, amount, monster and a reward flag.
 */
namespace Zenrilin.Model
{
	public class DailyMissionReward
	{
		public short missionGrade;
		public short requiredPoint;
		public short amount;
		public MonsterCollectionData monster;
		public bool reward;
	}
}
