// Stand-in for the Umeng analytics SDK. Nothing is reported anywhere; the calls do nothing.
namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
        }
    }
}
