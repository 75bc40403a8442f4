/*
 * Display and requirement data for a raid monster: needed count, minimum damage, name, story,
 * image URL and rarity.
 */
namespace Zenrilin.Model
{
	public class RaidMonster
	{
		public int monsterNum;
		public int needCount;
		public int minDamage;
		public string monsterName;
		public string monsterStory;
		public string imgUrl;
		public long createDtm;
		public long updateDtm;
		public MonsterRarity monsterRarity;
	}
}
