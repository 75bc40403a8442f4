/*
 * Holds a monster's base stats, phase data and text. Grade, rarity and type are stored as strings,
 * and three lookup methods turn them into enums by matching each enum name against the uppercased
 * string.
 */
namespace Zenrilin.Model
{
	using System;
	using System.Collections.Generic;
	using Zenrilin.Support.Excpetion;
	public class MonsterBase
	{
		public int monsterNum { get; set;}
		public string monsterType {get; set;}
		public string monsterGrade {get; set;}
		public string monsterRarity {get; set;}
		public int level { get; set;}

		public int hp { get; set;}
		public int attackPower { get; set;}

		public MonsterData Data { get; set; }

		public double criticalAttackRate { get; set;}
		public double criticalAttackFactor { get; set;}
		public int combatSec { get; set;}

		public List<MonsterPhaseData> monsterPhaseDatas { get; set;}

		public string monsterName { get; set;}
		public string monsterStory { get; set;}

		/// <summary>
		/// Scans Grade's names and returns the first exact match with the uppercased monsterGrade.
		/// Only members spelled without lowercase letters can ever match. A null monsterGrade
		/// throws NullReferenceException, and an unknown name throws EnumConvertException.
		/// </summary>
		public Grade GetMonsterGrade() {
			Grade[] values = (Grade[])Enum.GetValues(typeof(Grade));
			foreach (var grade in values) {
				if (grade.ToString() == this.monsterGrade.ToUpper()) {
					return grade;
				}
			}
			throw new EnumConvertException();
		}
		
		/// <summary>
		/// Same scan as GetMonsterGrade, applied to monsterRarity and MonsterRarity.
		/// </summary>
		public MonsterRarity GetMonsterRarity() {
			MonsterRarity[] values = (MonsterRarity[])Enum.GetValues(typeof(MonsterRarity));
			foreach (var rarity in values) {
				if (rarity.ToString() == this.monsterRarity.ToUpper()) {
					return rarity;
				}
			}
			throw new EnumConvertException();
		}
		
		/// <summary>
		/// Same scan, applied to monsterType and MonsterType.
		/// </summary>
		public MonsterType GetMonsterType() {
			MonsterType[] values = (MonsterType[])Enum.GetValues(typeof(MonsterType));
			foreach (var type in values) {
				if (type.ToString() == this.monsterType.ToUpper()) {
					return type;
				}
			}
			throw new EnumConvertException();
		}
	}
}
