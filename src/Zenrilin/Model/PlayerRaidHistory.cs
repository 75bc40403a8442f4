/*
 * A player's raid record: damage dealt, join count and raid status.
 */
namespace Zenrilin.Model
{
	public class PlayerRaidHistory
	{
		public int raidHistoryNum;
		public int raidStatusNum;
		public int playerNum;
		public int raidDamage;
		public int joinCount;
		public RaidStatus raidStatus;
	}
}
