/*
 * Holds one bait sale offer: its currency, amount, prices with discount and bonus, an event flag,
 * and a sales window stored as long values.
 */
namespace Zenrilin.Model {
	public class BaitSales {

		public int salesNum;

		public MoneyType moneyType;

		public int amount;

		public int originalPrice;

		public int price;

		public double discountRate;

		public int bonusAmount;

		public double bonusRate;

		public bool eventProdcut;

		public long salesBeginDtm;

		public long salesEndDtm;

		public MoneyType GetMoneyType() {
			return this.moneyType;
		}

	}
}
