/*
 * An active skill in a raid, with its status and remaining time.
 */
namespace Zenrilin.Model
{
	public class RaidActiveSkill
	{
		public int activeSkillNum;
		public int raidStatusNum;
		public int skillStatus;
		public int skillNum;
		public long leftTime;
		public long leftSeconds;
	}
}
