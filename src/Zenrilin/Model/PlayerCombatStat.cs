using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// The player's side of a fight, built from a deck: the player's base HP and attack plus the
	/// deck's monster stats (gems included); critical rate and factor are the deck's sums.
	/// The current HP is read and written only through the integrity store.
	/// </summary>
	public class PlayerCombatStat
	{
		private static int lastStatNum = 0;

		// Each stat keeps its HP under its own key, so preview stats do not touch the live one.
		private string hpKey;
		private int maxHp;
		private int currentHp;
		private int attackPower;
		private float criticalRate;
		private float criticalFactor;

		public PlayerCombatStat(CombatIntegrity integrity, List<Monster> deck, Player player) : this(integrity, deck, player, 0, 0)
		{
		}

		/// <summary>
		/// bonusHp and bonusAttackPower are added to the totals (0 in a stage).
		/// </summary>
		public PlayerCombatStat(CombatIntegrity integrity, List<Monster> deck, Player player, int bonusHp, int bonusAttackPower)
		{
			hpKey = "PH" + (++lastStatNum);

			maxHp = player.baseHp + bonusHp;
			attackPower = player.baseAttackPower + bonusAttackPower;
			foreach (Monster monster in deck)
			{
				MonsterStat stat = monster.monsterStat;
				maxHp += stat.hp;
				attackPower += stat.attackPower;
				criticalRate += (float)stat.criticalAttackRate;
				criticalFactor += (float)stat.criticalAttackFactor;
			}

			SetCurrentHp(integrity, maxHp);
		}

		public int GetMaxHp()
		{
			return maxHp;
		}

		public void SetMaxHp(int hp)
		{
			maxHp = hp;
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
		/// The HP is kept between 0 and max HP, and changes only if the store accepts it.
		/// </summary>
		public void SetCurrentHp(CombatIntegrity integrity, int hp)
		{
			if (hp > maxHp)
			{
				hp = maxHp;
			}
			if (hp < 0)
			{
				hp = 0;
			}
			if (integrity.IsIntegrityValue(hpKey, currentHp, hp))
			{
				currentHp = hp;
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

		public float GetCriticalRate()
		{
			return criticalRate;
		}

		public void SetCriticalRate(float rate)
		{
			criticalRate = rate;
		}

		public float GetCriticalFactor()
		{
			return criticalFactor;
		}
	}
}
