/*
 * Purchase request pairing a product with the quantity to buy.
 */
namespace Zenrilin.Model {
	public class GemPurchaseForm {

		public Product product;

		public int amount;
	}
}
