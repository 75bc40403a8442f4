/*
 * Result of selling a player monster: the monster's number and the price paid in a given currency.
 */
namespace Zenrilin.Model {
	public class MonsterSellResult {

		public int playerMonsterNum;
		public MoneyType moneyType;
		public int price;

		public MonsterSellResult()
		{
		}
	}
	
}
