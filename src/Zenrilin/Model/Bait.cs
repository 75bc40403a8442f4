/*
 * Holds a bait's catalogue and player data; both copying constructors take only baitNum from a
 * BaitFieldProduct or BaitProduct and leave every other field at its default.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class Bait
	{
		public int baitNum;
		public int playerBaitNum;
		public BaitType baitType;
		public int amount;
		public string baitName;
		public string baitDescription;
		public MonsterCollectionData effectMonster;
		public List<ThemeStageInfo> effectThemes;
		public int sellPrice;
		public MoneyType sellMoneyType;
		public BaitShowType baitShowType;
		
		public Bait(BaitFieldProduct o)
		{
			this.baitNum = o.baitNum;
		}
		
		public Bait(BaitProduct o)
		{
			this.baitNum = o.baitNum;
		}

		public Bait()
		{
		}
	}
}
