/*
 * Push notification on/off switches for four yard types, events and raids.
 */
namespace Zenrilin.Model
{
	public class PushSettingUpdateData
	{
		public bool tuneYardPush;
		public bool essenceYardPush;
		public bool gatcharPointYardPush;
		public bool baitYardPush;
		public bool eventPush;
		public bool raidPush;
	}
}
