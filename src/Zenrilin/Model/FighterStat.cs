namespace Zenrilin.Model
{
	/// <summary>
	/// What the player's and the enemy's side of a fight share: HP, attack and critical factor.
	/// The current HP is read and written only through the integrity store, under a key of its own
	/// per stat, so preview stats do not touch the live one.
	/// </summary>
	public abstract class FighterStat
	{
		private static int lastStatNum = 0;

		private readonly string hpKey;
		protected int maxHp;
		private int currentHp;
		protected int attackPower;
		protected float criticalFactor;

		protected FighterStat(string keyPrefix)
		{
			hpKey = keyPrefix + (++lastStatNum);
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
