/*
 * Shop product with pricing, discount and bonus data, store purchase identifiers, and an optional
 * event type held in a nullable StructWrapper.
 */
namespace Zenrilin.Model {
	using Zenrilin;

	public class Product {

		public int productNum;

		public string name;

		public string description;

		public string imgUrl;

		public int imgWidth;

		public int imgHeight;

		public int price;

		public int originalPrice;

		public MoneyType priceMoneyType;

		public double discountRate;

		public double bonusRate;

		public int bonusAmount;

		public bool eventFlag;

		public StructWrapper<EventType> eventType;

		public short amount;

		public int moneyAmount;

		public int baitAmount;

		public string shopType;

		public bool iap;

		public string iapAppId;

		public string iapProductId;

		/// <summary>
		/// Checks only the currency named by priceMoneyType, against the matching player balance.
		/// Any other money type returns false, which counts as affordable.
		/// </summary>
		public bool NoMoney(Player player) {
			if(priceMoneyType == MoneyType.GATCHAR_POINT && player.gatcharPoint < price) 
				return true;
			if(priceMoneyType == MoneyType.ESSENCE && player.essence < price)
				return true;
			if(priceMoneyType == MoneyType.NEP && player.nep < price)
				return true;
			if(priceMoneyType == MoneyType.TUNE && player.tune < price)
				return true;
			return false;
		}
	}
}
