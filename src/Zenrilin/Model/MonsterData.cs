/*
 * Holds a monster's static data, including its combat timing and phase list. GetMonsterType maps
 * the monsterType string to the MonsterType enum.
 */
namespace Zenrilin.Model {
	
	using System;
	using System.Collections.Generic;
	using Zenrilin.Support.Excpetion;
	
	public class MonsterData
	{
		public int monsterNum { get; set;}
		public string monsterName { get; set;}
		public string monsterNameKo { get; set;}
		public string monsterType { get; set;}
		
		public double criticalAttackRate { get; set;}
		public double criticalAttackFactor { get; set;}
		public int combatSec { get; set;}
		
		public List<MonsterPhaseData> phaseDatas { get; set;}
		
		/// <summary>
		/// Compares each MonsterType name with the uppercased string. No match throws
		/// EnumConvertException, and a null monsterType throws NullReferenceException.
		/// </summary>
		public MonsterType GetMonsterType()
		{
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
