namespace Zenrilin.Model
{
	/// <summary>
	/// The enemy's side of a fight, from the enemy's data.
	/// </summary>
	public class EnemyCombatStat : FighterStat
	{
		/// <summary>
		/// Unique monster (drawn with a gold tint).
		/// </summary>
		public bool isUnique;

		/// <summary>
		/// raidRunningStatus is null in a stage; a running raid boss starts at its remaining HP.
		/// </summary>
		public EnemyCombatStat(CombatIntegrity integrity, Enemy enemy, PlayType playType, RaidRunningStatus raidRunningStatus) : base("EH")
		{
			maxHp = enemy.hp;
			attackPower = enemy.attackPower;
			criticalFactor = (float)enemy.criticalAttackFactor;
			isUnique = enemy.unique;

			SetCurrentHp(integrity, raidRunningStatus != null ? raidRunningStatus.monsterHp : maxHp);
		}
	}
}
