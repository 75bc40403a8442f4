/*
 * In-app purchase record that pairs a product number with four string fields, each initialised to
 * empty rather than null.
 */
namespace Zenrilin.Model {
	using Zenrilin.Model;


	using LitJson;
	using Zenrilin.Support;

	public class OZIAPData {
		
		public int productNum;
	
		public string ctn = string.Empty;

		public string ukey = string.Empty;
		
		public string txid = string.Empty;
		
		public string pid = string.Empty;
	}
	
	}
