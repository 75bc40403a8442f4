/*
 * Outcome of a stage: clear flag, XP gains, level-up data, monsters with new flags, and best and
 * player records.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class StageEndResult
	{
		public bool cleared;
		public int[] gainedXp;
		public bool levelup;
		public int levelupRequiredXp;
		public int levelupResultXp;
		public List<Monster> monsters;
		public bool[] newFlags;
		public BestCombatRecord bestCombatRecord;
		public PlayerCombatRecord playerCombatRecord;
	}
}
