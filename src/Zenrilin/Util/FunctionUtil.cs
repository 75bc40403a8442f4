using System;
using System.Security.Cryptography;
using System.Text;

namespace Zenrilin.Util
{
    /// <summary>
    /// Conversions between server timestamps (Java style: milliseconds since 1970 UTC) and local
    /// time, and small text helpers.
    /// </summary>
    public static class FunctionUtil
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime JavaTimeStampToDateTime(this long javaTimeStamp)
        {
            return Epoch.AddMilliseconds(javaTimeStamp).ToLocalTime();
        }

        public static long DateTimeToJavaTimeStamp(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// Whole days, e.g. "2d".
        /// </summary>
        public static string TimeSpanToStringDays(TimeSpan timeSpan)
        {
            return string.Format("{0}d", (int)timeSpan.TotalDays);
        }

        /// <summary>
        /// MD5 of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string GetMD5String(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }
    }
}
