/*
 * Shop listing: one tune product, one essence product, and the list of nep products.
 */
namespace Zenrilin.Model {
	using System.Collections.Generic;
	using Zenrilin;

	public class Shop {

		public Product tuneProduct;

		public Product essenceProduct;

		public List<Product> nepProducts;
	}
}
