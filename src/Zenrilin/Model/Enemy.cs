/*
 * Combat stats and display data for one enemy monster, including per-phase data for normal and
 * raid fights. ToSimpleMonster passes this whole object to SimpleMonster.Create and returns its
 * result.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class Enemy
	{
		public int monsterNum;
		public MonsterRarity monsterRarity;
		public int level;
		public int deckCost;
		public MonsterGrade monsterGrade;
		public bool unique;
		public double statMultiplier;
		public MonsterType monsterType;
		public double criticalAttackRate;
		public double criticalAttackFactor;
		public int combatSec;
		public int hp;
		public int attackPower;
		public string monsterName;
		public string monsterStory;
		public int xp;
		public int gainEssence;
		public bool eventStage;
		public List<MonsterPhaseData> monsterPhaseDatas;
        public List<MonsterPhaseData> raidMonsterPhaseData;
		
		public SimpleMonster ToSimpleMonster()
		{
			return SimpleMonster.Create(this);
		}
	}
}
