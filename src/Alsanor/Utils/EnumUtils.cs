/*
 * Enum helpers: parse a name or a number text into an enum value, and list all values of an enum.
 */
using System;

namespace Alsanor.Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// Parses a member name (case ignored) or its number, e.g. "2" gives the member with value 2.
        /// Throws ArgumentException when the text names no member.
        /// </summary>
        public static T ParseEnum<T>(string value) where T : struct, Enum
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public static T[] GetValues<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
