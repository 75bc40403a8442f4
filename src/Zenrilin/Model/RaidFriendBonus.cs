/*
 * Attack power and HP additions granted to a raid by friends.
 */
namespace Zenrilin.Model
{
	public class RaidFriendBonus
	{
		public double addAttackPower;
		public double addHp;
	}
}
