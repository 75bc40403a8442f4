using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Filter and marks handed to the monster inventory panel together with its mode.
	/// A null list or value means "no filter".
	/// </summary>
	public class MonsterInventoryParams
	{
		public Monster focus;
		public List<Monster> disabled;
		public List<Monster> excluded;
		public List<Monster> selected;
		public List<Monster> disabledByMonsternum;
		public Dictionary<long, string> tags;
		public int? monsterNum;
		public MonsterRarity? monsterRarity;
		public MonsterRarity? upgradeMonsterRarity;
		public int deckCost;
		public int? maxDeckCost;
		public DeckType deckType;
	}
}
