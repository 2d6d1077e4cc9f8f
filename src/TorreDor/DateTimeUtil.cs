/*
 * Unix time in seconds to and from local DateTime, and the short date shown on mail rows
 * ("2017/08/31").
 */
using System;

namespace TorreDor
{
    public static class DateTimeUtil
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime DateTimeFromUnixTimestampSeconds(long seconds)
        {
            return UNIX_EPOCH.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC; a time without a kind is taken as local.
        /// </summary>
        public static int ConvertDateTimeInt(DateTime time)
        {
            return (int)(time.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
        }

        public static string GetDateString(DateTime time)
        {
            return time.ToString("yyyy/MM/dd");
        }
    }
}
