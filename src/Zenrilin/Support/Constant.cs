using System;
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Support
{
    /// <summary>
    /// Fixed values of the client (request headers, scene and popup names) and the state that the
    /// whole session shares (current player, daily event, login provider, local settings).
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// Environment variable, then PlayerPrefs key, that points the client at its API server.
        /// </summary>
        public const string API_HOST_SETTING = "ZENRILIN_API_HOST";
        public const string DEFAULT_API_HOST = "localhost:8080";

        public const string CLIENT_VERSION = "1.0.0";
        public const string USER_AGENT = "Zenrilin/" + CLIENT_VERSION;
        public const string REQUEST_SID = "SID";
        public const string REQUEST_CONTENT_TYPE_HEADER_NAME = "Content-Type";
        public const int REQUEST_TIME_OUT = 30;

        /// <summary>
        /// Salt placed before the stage play number in the stage checksums. The real value is not
        /// part of the code; the server must use the same one.
        /// </summary>
        public const string CHECKSUM = "STAGE_CHECKSUM_PLACEHOLDER";

        public const string NSTORE_PACKAGE = "com.nhn.android.appstore";
        public const string MARKET_LINK1 = "http://m.nstore.naver.com/appstore/web/detail.nhn?pkgName=com.examplestudio.touchhunter.naver";
        public const string MARKET_LINK2 = "market://details?id=com.examplestudio.touchhunter.naver";

        private const string ConfigurationPrefix = "Configuration.";

        public static Player CurrentPlayer;
        public static DailyEvent dailyEvent;
        public static NaverPlayer naverPlayer;
        public static string packageName;
        public static bool naver_appstore_installed;

        public static string Protocol()
        {
            return "http://";
        }

        /// <summary>
        /// Host and port of the API server, read on every request so a changed setting applies at
        /// once.
        /// </summary>
        public static string ApiHost
        {
            get
            {
                string host = Environment.GetEnvironmentVariable(API_HOST_SETTING);
                if (string.IsNullOrEmpty(host))
                {
                    host = PlayerPrefs.GetString(API_HOST_SETTING, DEFAULT_API_HOST);
                }

                return host;
            }
        }

        /// <summary>
        /// Local on/off settings kept in PlayerPrefs. Without a value the setting is read (on when
        /// never set); with one it is stored and returned. Keys match without regard to case, so
        /// "YARD1" and "yard1" are the same setting.
        /// </summary>
        public static bool Configuration(string key, bool? value = null)
        {
            string prefKey = ConfigurationPrefix + key.ToLowerInvariant();

            if (value.HasValue)
            {
                PlayerPrefs.SetInt(prefKey, value.Value ? 1 : 0);
                PlayerPrefs.Save();
                return value.Value;
            }

            return PlayerPrefs.GetInt(prefKey, 1) == 1;
        }

        public static class Config
        {
            public const string BGM = "bgm";
            public const string SFX = "sfx";
            public const string VIBRATE = "vibrate";
        }

        public static class Scene
        {
            public const string Main = "main";
            public const string Deck = "deck";
            public const string Gem = "gem";
            public const string Loading = "loading";
        }

        public static class Popup
        {
            public const string LoadingPopup = "LoadingPopup";
            public const string CommonPopup = "CommonPopup";
        }

        public static class EventType
        {
            /// <summary>
            /// The daily event that raises grow experience (the "grow" scene's event).
            /// </summary>
            public const DailyEventType DOUBLE_GROWTH = DailyEventType.GROW;
        }
    }
}
