/*
 * Defines models for the monster and bait collection screens and a lightweight monster type used
 * for display and sorting. MonsterCollectionData holds an entry's base and max-level stats.
 * SimpleMonster.Create builds display monsters from collection entries, owned monsters, enemies or
 * a bare number. Sorting takes a key list from SortOrder and passes it to Compare, which walks the
 * keys until one differs. Rarity is stored as text and parsed into MonsterRarity on each read.
 */
using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class BaitCollectionData {
		public short baitNum;
		public BaitType baitType;
		public string baitName;
		public string baitDescription;
		
		public bool possibleProduct;
		public SimpleMonster firstWorker;
		public bool firstWorkerOwned;
		public SimpleMonster secondWorker;
		public bool secondWorkerOwned;
		public SimpleMonster thirdWorker;
		public bool thirdWorkerOwned;
		
		public SimpleMonster targetMonster;
		public bool targetMonsterOwned;

		public List<ThemeStageInfo> targetStageInfos;
	}

	public class CollectionInfo
	{
		public int monsterCount;
		public int captureMonsterCount;
		public List<MonsterCollectionData> monsters;
	}
	
	public class MonsterCollectionData
	{
		public short monsterNum;
		public string monsterRarity;
		/// <summary>
		/// Null or empty text gives UNKNOWN instead of throwing. Any other text must name a
		/// MonsterRarity member, or Enum.Parse throws.
		/// </summary>
		public MonsterRarity rarity {
			get{
				if(string.IsNullOrEmpty(monsterRarity)) {
					return MonsterRarity.UNKNOWN;
				}
				return (MonsterRarity)Enum.Parse(typeof(MonsterRarity), monsterRarity);
			}
		}
		public short deckCost;
		public MonsterGrade monsterGrade;
		public string monsterName;
		public string monsterStory;
		
		public bool captureFighterType;
		public bool captureWorkerType;
		public bool owned;
		
		public MonsterStat fighterStat;
		public MonsterStat workerStat;
		
		public MonsterStat maxLevelFightStat;
		public MonsterStat maxLevelWorkerStat;
		
		public List<CombatSkill> combatSkills;
		public List<WorkerSkill> workerSkills;
		public List<ThemeStageInfo> appearThemes;
		public List<BaitCollectionData> baits;
		
		//전직 상태
		public bool awaken;
		public bool newCollected;
		public bool collectedByCombat;
		public string imgUrl;
		public string awakenImgUrl;
		public bool unique;
		public bool eventStageAppear;
		public bool disableFrame;
		public bool misteryMonster;
		
		/// <summary>
		/// Copies only the number and rarity of the given monster and narrows the number to short.
		/// No field of the instance it is called on is read.
		/// </summary>
		public MonsterCollectionData FromMonster(Monster monster){
			return new MonsterCollectionData{ monsterNum = (short)monster.monsterNum, monsterRarity = monster.monsterRarity };
		}
		
		//필요한 최소 정보만 있는 몬스터로 변환한다.
		public SimpleMonster ToSimpleMonster()
		{
			return SimpleMonster.Create(this);
		}
		
		/// <summary>
		/// Lets the caller choose the awakened state and the type, instead of using this entry's
		/// awaken flag and the fighter type.
		/// </summary>
		public SimpleMonster ToSimpleMonster(bool awaken, MonsterType type = MonsterType.FIGHTER)
		{
			return SimpleMonster.Create(this, awaken, type);
		}
	}
	
	
	public class SimpleMonster
	{
		public int monsterNum;
		public string monsterRarity;
		public MonsterRarity rarity {
			get{
				if(string.IsNullOrEmpty(monsterRarity)) {
					return MonsterRarity.UNKNOWN;
				}
				return (MonsterRarity)Enum.Parse(typeof(MonsterRarity), monsterRarity);
			}
		}
		public MonsterType monsterType;
		public string monsterName;
		public MonsterGrade monsterGrade;
		public int level;
		public bool awaken;
		public bool visible = true;
		
		public MonsterStat monsterStat = new MonsterStat();
		
		public int deckCost;
		
		public List<MonsterDeck> monsterDecks;
		public bool newCollected;
		public long createDtm;
		public string imgUrl;
		public string awakenImgUrl;
		public bool eventStageAppear;
		
		/// <summary>
		/// Created once and used by Compare, so names sort by zh-CN culture rules and are compared
		/// case-sensitively.
		/// </summary>
		private static System.Globalization.CultureInfo chineseCultureInfo = new System.Globalization.CultureInfo("zh-CN");
		/// <summary>
		/// Maps each primary sort key to the full key list that Compare walks: the primary key
		/// first, then the tie-breakers. For example, sorting by LEVEL breaks ties by rarity, then
		/// by name.
		/// </summary>
		public static Dictionary<MonsterField, MonsterField[]> SortOrder = new Dictionary<MonsterField, MonsterField[]>
		{
			{MonsterField.MONSTER_RARITY, new MonsterField[]{ MonsterField.MONSTER_RARITY, MonsterField.MONSTER_NAME, MonsterField.MONSTER_GRADE, MonsterField.LEVEL}},
			{MonsterField.LEVEL, new MonsterField[]{ MonsterField.LEVEL, MonsterField.MONSTER_RARITY, MonsterField.MONSTER_NAME } },
			{MonsterField.MONSTER_GRADE, new MonsterField[]{ MonsterField.MONSTER_GRADE, MonsterField.MONSTER_RARITY, MonsterField.LEVEL} },
			{MonsterField.MONSTER_NAME, new MonsterField[]{ MonsterField.MONSTER_NAME, MonsterField.LEVEL, MonsterField.MONSTER_GRADE} },
			{MonsterField.ATTACK_POWER, new MonsterField[]{ MonsterField.ATTACK_POWER, MonsterField.MONSTER_RARITY, MonsterField.LEVEL } },
			{MonsterField.DILIGENCY, new MonsterField[]{ MonsterField.DILIGENCY, MonsterField.MONSTER_RARITY, MonsterField.LEVEL } },
			{MonsterField.HP, new MonsterField[]{ MonsterField.HP, MonsterField.MONSTER_RARITY, MonsterField.LEVEL } },
			{MonsterField.CREATE_DTM, new MonsterField[]{ MonsterField.CREATE_DTM, MonsterField.MONSTER_RARITY, MonsterField.LEVEL } },
			{MonsterField.MONSTER_COST, new MonsterField[]{ MonsterField.MONSTER_COST, MonsterField.MONSTER_RARITY, MonsterField.MONSTER_GRADE } },
		};
		
		/// <summary>
		/// Returns the boxed value behind a sort key. Keys without a case here, such as
		/// MONSTER_COST, return null.
		/// </summary>
		public object GetField(MonsterField field)
		{
			switch(field){
			case MonsterField.MONSTER_NAME:
				return monsterName;
			case MonsterField.MONSTER_RARITY:
				return rarity;
			case MonsterField.LEVEL:
				return level;
			case MonsterField.MONSTER_GRADE:
				return monsterGrade;
			case MonsterField.ATTACK_POWER:
				return monsterStat.attackPower;
			case MonsterField.DILIGENCY:
				return monsterStat.diligency;
			case MonsterField.CREATE_DTM:
				return createDtm;
			case MonsterField.HP:
				return monsterStat.hp;
			}
			
			return null;
		}
		
		/// <summary>
		/// Null monsters sort after non-null ones. Every key sorts descending through a negated
		/// CompareTo, except the name, which sorts ascending. The first key that differs decides,
		/// and unknown keys or an empty list leave the result at 0. Example with LEVEL first:
		/// levels 5 and 3 give -(1) = -1, so the level 5 monster comes first.
		/// </summary>
		public static int Compare (SimpleMonster m1, SimpleMonster m2, MonsterField[] fields)
		{
			if(m1 == null){
				return (m2 == null) ? 0 : 1;
			}
			if(m2 == null){
				return -1;
			}
			
			foreach(MonsterField field in fields){
				int t = 0;
				switch(field){
				case MonsterField.MONSTER_RARITY:
					t = -m1.rarity.CompareTo(m2.rarity);
					break;
				case MonsterField.LEVEL:
					t = -m1.level.CompareTo(m2.level);
					break;
				case MonsterField.MONSTER_GRADE:
					t = -m1.monsterGrade.CompareTo(m2.monsterGrade);
					break;
				case MonsterField.MONSTER_NAME:
					t = String.Compare(m1.monsterName, m2.monsterName, false, chineseCultureInfo);
					break;
				case MonsterField.ATTACK_POWER:
					t = -m1.monsterStat.attackPower.CompareTo(m2.monsterStat.attackPower);
					break;
				case MonsterField.DILIGENCY:
					t = -m1.monsterStat.diligency.CompareTo(m2.monsterStat.diligency);
					break;
				case MonsterField.HP:
					t = -m1.monsterStat.hp.CompareTo(m2.monsterStat.hp);
					break;
				case MonsterField.CREATE_DTM:
					t = -m1.createDtm.CompareTo(m2.createDtm);
					break;
				case MonsterField.MONSTER_COST:
					t = -m1.deckCost.CompareTo(m2.deckCost);
					break;
				}
				
				if(t != 0)
					return t;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Builds a placeholder for a bare number: rarity R1, fighter, name UNKNOWN, grade D, level
		/// 1 and cost 1, with the stat object from the field initializer.
		/// </summary>
		public static SimpleMonster Create(int monsterNum)
		{
			SimpleMonster result = new SimpleMonster();
			result.monsterNum = monsterNum;
			result.monsterRarity = MonsterRarity.R1.ToString();
			result.monsterType = MonsterType.FIGHTER;
			result.monsterName = "UNKNOWN";
			result.monsterGrade = MonsterGrade.D;
			result.level = 1;
			result.awaken = false;
			result.deckCost = 1;
			
			return result;
		}
		
		/// <summary>
		/// The monsterDecks list is the source's own list, not a copy. eventStageAppear is not
		/// taken, and visible keeps its default of true.
		/// </summary>
		public static SimpleMonster Create(Monster m)
		{
			return new SimpleMonster{
				monsterNum = m.monsterNum,
					monsterRarity = m.monsterRarity,
					monsterType = m.monsterType,
					monsterName = m.monsterName,
					monsterGrade = m.monsterGrade,
					level = m.level,
					awaken = m.awaken,
					deckCost = m.deckCost,
					monsterStat = m.monsterStat,
					monsterDecks = m.monsterDecks,
					createDtm = m.CreateDtm,
					newCollected = m.newCollected,
					imgUrl = m.imgUrl,
					awakenImgUrl = m.awakenImgUrl
			};
		}
		
		public static SimpleMonster Create(MonsterCollectionData data, bool awaken, MonsterType type = MonsterType.FIGHTER)
		{
			SimpleMonster result = new SimpleMonster{
				monsterNum = data.monsterNum,
					monsterRarity = data.monsterRarity,
					monsterType = type,
					newCollected = data.newCollected,
					monsterName = data.monsterName,
					monsterGrade = data.monsterGrade,
					awaken = awaken,
					deckCost = data.deckCost,
					imgUrl = data.imgUrl,
					awakenImgUrl = data.awakenImgUrl,
					eventStageAppear = data.eventStageAppear
			};
			
			// An awakened monster shows grade S, level rarity*10+10 and the max-level stats. For
			// example, a rarity whose enum value is 2 gives level 30. Otherwise the monster shows
			// level 1 with base stats. FIGHTER takes the fighter stats and any other type takes
			// the worker stats.
			if(awaken) {
				result.monsterGrade = MonsterGrade.S;
				result.level = ((int)result.rarity)*10+10;
				result.monsterStat = (result.monsterType == MonsterType.FIGHTER) ? data.maxLevelFightStat : data.maxLevelWorkerStat;
			} else {
				result.level = 1;
				result.monsterStat = (result.monsterType == MonsterType.FIGHTER) ? data.fighterStat : data.workerStat;
			}
			
			// Visible only when the entry has been captured as a fighter or as a worker.
			result.visible = (data.captureFighterType || data.captureWorkerType);
			
			return result;
		}
		
		public static SimpleMonster Create(MonsterCollectionData data)
		{
			// Uses the entry's own awaken flag and always uses the fighter stats.
			return SimpleMonster.Create(data, data.awaken, MonsterType.FIGHTER);
		}
		
		/// <summary>
		/// The enemy's rarity is turned into its name text, so the rarity property can parse it
		/// back. Hp and attack power are narrowed to short, so values above 32767 would wrap under
		/// the default unchecked context.
		/// </summary>
		public static SimpleMonster Create(Enemy enemy)
		{
			MonsterStat stat = new MonsterStat();
			SimpleMonster result = new SimpleMonster{
				monsterNum = enemy.monsterNum,
					monsterRarity = enemy.monsterRarity.ToString(),
					monsterType = enemy.monsterType,
					monsterName = enemy.monsterName,
					monsterGrade = enemy.monsterGrade,
					level = enemy.level,
					deckCost = enemy.deckCost,
					monsterStat = stat
			};
			
			stat.hp = (short)enemy.hp;
			stat.attackPower = (short)enemy.attackPower;
			stat.criticalAttackRate = enemy.criticalAttackRate;
			stat.criticalAttackFactor = enemy.criticalAttackFactor;
			
			return result;
		}
	}
}
