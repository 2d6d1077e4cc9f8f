/*
 * Small null, array and asset helpers shared by the config readers and views (global namespace,
 * like the other extension classes, so every file sees them).
 */
using System;
using System.Globalization;
using UnityEngine;

public static class ExtensionUtility
{
    /// <summary>
    /// True for null and for a destroyed engine object, which Unity compares equal to null.
    /// </summary>
    public static bool IsNull(object obj)
    {
        if (obj == null)
        {
            return true;
        }
        var engineObject = obj as UnityEngine.Object;
        return !ReferenceEquals(engineObject, null) && engineObject == null;
    }

    public static bool IsNullOrEmpty<T>(this T[] array)
    {
        return array == null || array.Length == 0;
    }

    /// <summary>
    /// Converts every element with invariant culture, so new[] { "1001", "1003" } becomes
    /// new[] { 1001, 1003 }; an element that cannot be converted throws.
    /// </summary>
    public static TTo[] ToArrayConvert<TFrom, TTo>(this TFrom[] array)
    {
        if (array == null)
        {
            return new TTo[0];
        }
        var result = new TTo[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            result[i] = (TTo)Convert.ChangeType(array[i], typeof(TTo), CultureInfo.InvariantCulture);
        }
        return result;
    }

    /// <summary>
    /// The text of a loaded text asset (config and language files); any other asset gives its
    /// ToString, and null gives null.
    /// </summary>
    public static string AssetToString(this UnityEngine.Object asset)
    {
        if (asset == null)
        {
            return null;
        }
        var textAsset = asset as TextAsset;
        return textAsset != null ? textAsset.text : asset.ToString();
    }
}
