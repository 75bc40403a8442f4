/*
 * Pairs the enemy list for an essence dungeon run with its playNum.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class EssenceDungeonStartResult
	{
		public List<Enemy> enemies;
		public long playNum;
	}
}
