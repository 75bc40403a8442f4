using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// The player's side of a fight, built from a deck: the player's base HP and attack plus the
	/// deck's monster stats (gems included); critical rate and factor are the deck's sums.
	/// </summary>
	public class PlayerCombatStat : FighterStat
	{
		private float criticalRate;

		public PlayerCombatStat(CombatIntegrity integrity, List<Monster> deck, Player player) : this(integrity, deck, player, 0, 0)
		{
		}

		/// <summary>
		/// bonusHp and bonusAttackPower are added to the totals (0 in a stage).
		/// </summary>
		public PlayerCombatStat(CombatIntegrity integrity, List<Monster> deck, Player player, int bonusHp, int bonusAttackPower) : base("PH")
		{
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

		public void SetMaxHp(int hp)
		{
			maxHp = hp;
		}

		public float GetCriticalRate()
		{
			return criticalRate;
		}

		public void SetCriticalRate(float rate)
		{
			criticalRate = rate;
		}
	}
}
