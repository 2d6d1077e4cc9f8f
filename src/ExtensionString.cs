/*
 * String helpers used by the config readers: splitting on a separator string and turning a piece
 * into a number. ToInt and ToLong are also extension methods on string (in the global namespace,
 * so every file sees them). A piece that is not a number gives the default value and logs an
 * error, unless the caller asks for the failure to be ignored.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class ExtensionString
{
    /// <summary>
    /// Empty pieces are kept, so "1,,2" gives three pieces; a null or empty string gives none.
    /// </summary>
    public static string[] Split(string value, string separator)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new string[0];
        }
        return value.Split(new string[] { separator }, StringSplitOptions.None);
    }

    /// <summary>
    /// Surrounding white space is allowed: " 12 " gives 12, "12a" gives defaultValue.
    /// </summary>
    public static int ToInt(this string value, int defaultValue = 0, bool ignoreError = false)
    {
        int result;
        if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        if (!ignoreError)
        {
            Debug.LogError("ExtensionString.ToInt: not an integer: \"" + value + "\"");
        }
        return defaultValue;
    }

    public static long ToLong(this string value, long defaultValue = 0, bool ignoreError = false)
    {
        long result;
        if (value != null && long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        if (!ignoreError)
        {
            Debug.LogError("ExtensionString.ToLong: not an integer: \"" + value + "\"");
        }
        return defaultValue;
    }
}
