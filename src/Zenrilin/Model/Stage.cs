/*
 * Everything shown for one stage: fees in two currencies, qualification rules, clear and
 * collection progress, best scores, appearing monsters, bait products and the prices of power, hp,
 * shield and time items. Flags mark daily events, hard mode, a map effect and whether combat is
 * possible.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class Stage
	{
		public int stageNum;
		public int themeNum;
		public int playFee;
		public int playFeeNep;
		public StageQualifyType stageQualifyType;
		public int qualifyWinCount;
		public bool cleared;
		public bool completePrecedeStage;
		public MonsterCollectionData uniqueMonster; //고유몬스터
		public MonsterCollectionData qualifyMonster;
		public int clearedCount;
		public int collectedMonsterCount;
		public int appearMonsterCount;
		public int stageBestScore;
		public string bestScorePlayerNickname;
		public int playerBestScore;
		public List<MonsterCollectionData> stageAppearMonsters;
		public List<BaitProduct> baitProducts;//미끼
		/// <summary>
		/// Each price below is read together with the MoneyType right after it.
		/// </summary>
		public int powerElixirPrice;
		public MoneyType powerElixirMoneyType;
		public int hpElixirPrice;
		public MoneyType hpElixirMoneyType;
		public int shieldMasterPrice;
		public MoneyType shieldMasterMoneyType;
		public int timeElixirPrice;
		public MoneyType timeElixirMoneyType;
		public string qualifyMonsterName;
		public bool dailyEvent;
		public bool isHardMode;
		public bool needMapEffect;
		public bool possibleCombat;
	}
}
