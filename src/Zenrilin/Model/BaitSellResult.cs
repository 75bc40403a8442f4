/*
 * Describes a bait sale: the unit price, the amount sold and the total.
 */
namespace Zenrilin.Model
{
	public class BaitSellResult
	{
		public int baitNum;
		public MoneyType moneyType;
		public int sellPrice;
		public int sellAmount;
		public int totalPrice;
	}
}
