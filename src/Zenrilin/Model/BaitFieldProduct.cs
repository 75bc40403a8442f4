/*
 * Carries a bait's identity, description, sale data and owned amount, with no behaviour.
 */
namespace Zenrilin.Model
{
	public class BaitFieldProduct
	{
		public int baitNum;
		public BaitType baitType;
		public string baitName;
		public string baitDescription;
		public BaitSales baitSale;
		public short ownAmount;
	}
}
