/*
 * The player's raid rank, its percentage and the damage cut lines.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class RaidRank
	{
		public long rank;
		public double persent;
		public List<int> cutLineDamages;
	}
}
