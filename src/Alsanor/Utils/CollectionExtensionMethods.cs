/*
 * Extension methods on lists and dictionaries: shuffle in place, pick a random element or key (both from
 * SeededRandom, so a seeded game repeats them), add a value only when it is missing.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Utils
{
    public static class CollectionExtensionMethods
    {
        /// <summary>
        /// Puts the elements in a random order (Fisher-Yates), in place.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = SeededRandom.NextInt(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        /// <summary>
        /// One element picked at random; the list must not be empty.
        /// </summary>
        public static T Random<T>(this IList<T> list)
        {
            if (list.Count == 0)
            {
                throw new ArgumentOutOfRangeException("list", "Cannot pick from an empty list.");
            }
            return list[SeededRandom.NextInt(list.Count)];
        }

        /// <summary>
        /// One key picked at random; the dictionary must not be empty.
        /// </summary>
        public static K RandomKey<K, V>(this IDictionary<K, V> dictionary)
        {
            if (dictionary.Count == 0)
            {
                throw new ArgumentOutOfRangeException("dictionary", "Cannot pick from an empty dictionary.");
            }
            int index = SeededRandom.NextInt(dictionary.Count);
            foreach (K key in dictionary.Keys)
            {
                if (index == 0)
                {
                    return key;
                }
                index--;
            }
            return default(K);
        }

        /// <summary>
        /// Adds the item unless the list already holds it.
        /// </summary>
        public static void Ensure<T>(this IList<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Stores defaultValue under key unless the key is already there.
        /// </summary>
        public static void EnsureValue<K, V>(this IDictionary<K, V> dictionary, K key, V defaultValue)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary[key] = defaultValue;
            }
        }

        /// <summary>
        /// Stores a new instance of valueType (which must fit V, e.g. List&lt;int&gt; for IList&lt;int&gt;) under key
        /// unless the key is already there.
        /// </summary>
        public static void EnsureValue<K, V>(this IDictionary<K, V> dictionary, K key, Type valueType)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary[key] = (V)Activator.CreateInstance(valueType);
            }
        }
    }
}
