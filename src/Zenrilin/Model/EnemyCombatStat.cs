namespace Zenrilin.Model
{
	/// <summary>
	/// The enemy's side of a fight, from the enemy's data. The current HP is read and written only
	/// through the integrity store.
	/// </summary>
	public class EnemyCombatStat
	{
		private static int lastStatNum = 0;

		private string hpKey;
		private int maxHp;
		private int currentHp;
		private int attackPower;
		private float criticalFactor;

		/// <summary>
		/// Unique monster (drawn with a gold tint).
		/// </summary>
		public bool isUnique;

		/// <summary>
		/// raidRunningStatus is null in a stage; a running raid boss starts at its remaining HP.
		/// </summary>
		public EnemyCombatStat(CombatIntegrity integrity, Enemy enemy, PlayType playType, RaidRunningStatus raidRunningStatus)
		{
			hpKey = "EH" + (++lastStatNum);

			maxHp = enemy.hp;
			attackPower = enemy.attackPower;
			criticalFactor = (float)enemy.criticalAttackFactor;
			isUnique = enemy.unique;

			SetCurrentHp(integrity, raidRunningStatus != null ? raidRunningStatus.monsterHp : maxHp);
		}

		public int GetMaxHp()
		{
			return maxHp;
		}

		/// <summary>
		/// Returns 0 when the HP fails the integrity check.
		/// </summary>
		public int GetCurrentHp(CombatIntegrity integrity)
		{
			if (integrity.IsRightValue(hpKey, currentHp))
			{
				return currentHp;
			}
			return 0;
		}

		/// <summary>
		/// The HP is kept between 0 and max HP, and changes only if the store accepts it. A long is
		/// taken since heals add long amounts.
		/// </summary>
		public void SetCurrentHp(CombatIntegrity integrity, long hp)
		{
			if (hp > maxHp)
			{
				hp = maxHp;
			}
			if (hp < 0)
			{
				hp = 0;
			}
			if (integrity.IsIntegrityValue(hpKey, currentHp, (int)hp))
			{
				currentHp = (int)hp;
			}
		}

		/// <summary>
		/// Adds delta (negative for damage) to the current HP.
		/// </summary>
		public void ModifyHp(CombatIntegrity integrity, int delta)
		{
			SetCurrentHp(integrity, currentHp + delta);
		}

		public int GetAttackPower()
		{
			return attackPower;
		}

		public void SetAttackPower(int power)
		{
			attackPower = power;
		}

		public float GetCriticalFactor()
		{
			return criticalFactor;
		}
	}
}
