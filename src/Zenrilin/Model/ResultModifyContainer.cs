/*
 * Bundles the monster, bait and gem records to insert, modify or delete after a result. Monsters
 * and gems are deleted by long number, baits by int.
 */
using System.Collections.Generic;

namespace Zenrilin.Model {
	public class ResultModifyContainer {

		public List<Monster> insertMonsters;
		public List<long> deleteMonsterNums;
		public List<Monster> modifyMonsters;
		public List<Bait> insertBaits;
		public List<Bait> modifyBaits;
		public List<int> deleteBaitNums;
		public List<Gem> insertGems;
		public List<long> deleteGemNums;
		public List<Gem> modifyGems;

		public ResultModifyContainer()
		{
		}
	}
	
}
