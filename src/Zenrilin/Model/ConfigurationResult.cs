/*
 * Holds a player's per-yard push switches, the app version, and the purchase and question type
 * choices.
 */
namespace Zenrilin.Model
{
	public class ConfigurationResult
	{
		public int playerNum;
		public bool tuneYardPush;
		public bool essenceYardPush;
		public bool gatcharPointYardPush;
		public bool baitYardPush;

		public string appVersion;
		public string[] iapProductTypes;
		public string[] questionTypes;
	}
}
