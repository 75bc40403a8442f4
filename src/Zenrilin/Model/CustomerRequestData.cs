/*
 * Fields of one customer inquiry: type, title, body, reply address and the sender's device
 * details.
 */
namespace Zenrilin.Model
{
	public class CustomerRequestData
	{
		public string type;
		public string title;
		public string content;
		public string replyMail;
		public string osVersion;
		public string device;
		public string iapProductType;
		public string deviceId;
	}
}
