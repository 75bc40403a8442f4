/*
 * Live raid state: monster number, HP and attack, join count, damage, healing, and the raid and
 * result status.
 */
namespace Zenrilin.Model
{
	public class RaidRunningStatus
	{
		public int statusNum;
		public int monsterNum;
		public long monsterHp;
		public int monsterAp;
		public int joinCount;
		public int damage;
		public int healHp;
		public RaidStatus raidStatus;
		public RaidResultStatus resultStatus;
	}
}
