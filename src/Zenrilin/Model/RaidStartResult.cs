/*
 * Raid start data: history, running status, the enemy, and friends' names with their levels.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class RaidStartResult
	{
		public PlayerRaidHistory playerRaidHistory;
		public RaidRunningStatus raidRunningStatus;
		public Enemy raidEnemy;
		public List<string> friendsNames;
		public List<int> friendsLevel;
	}
}
