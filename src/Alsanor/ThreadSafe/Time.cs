/*
 * Wall-clock time that any thread may read (unlike UnityEngine.Time): the current UTC and local time and
 * Unix epoch seconds.
 */
using System;

namespace Alsanor.ThreadSafe
{
    public static class Time
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }

        public static DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 00:00 UTC.
        /// </summary>
        public static int EpochTime()
        {
            return EpochTime(DateTime.UtcNow);
        }

        /// <summary>
        /// Whole seconds from 1970-01-01 00:00 to the given date. The date's clock value is taken as it is
        /// (its Kind is not converted), so callers shift other time zones themselves.
        /// </summary>
        public static int EpochTime(DateTime dateTime)
        {
            return (int)(dateTime - Epoch).TotalSeconds;
        }
    }
}
