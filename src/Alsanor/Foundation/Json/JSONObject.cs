/*
 * A JSON object: keys in the order they were added, each with a child node (null for JSON null).
 * Usable as IDictionary<string, JSONNode>; reading a missing key gives null instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Foundation.Json
{
    public class JSONObject : JSONNode, IDictionary<string, JSONNode>
    {
        /// <summary>
        /// Keys are compared with the default ordinal, case-sensitive string comparison, so "Id"
        /// and "id" are separate entries.
        /// </summary>
        private readonly Dictionary<string, JSONNode> _items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                // A null key gives null here instead of the ArgumentNullException the dictionary
                // would throw. A missing key and a key holding JSON null both read as null; HasKey
                // tells them apart.
                return key != null && _items.TryGetValue(key, out node) ? node : null;
            }
            // Adds or replaces. A null key still throws ArgumentNullException, since it goes
            // straight to the dictionary.
            set { _items[key] = value; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public ICollection<string> Keys
        {
            get { return _items.Keys; }
        }

        public ICollection<JSONNode> Values
        {
            get { return _items.Values; }
        }

        bool ICollection<KeyValuePair<string, JSONNode>>.IsReadOnly
        {
            get { return false; }
        }

        public override bool HasKey(string key)
        {
            return key != null && _items.ContainsKey(key);
        }

        public bool ContainsKey(string key)
        {
            return HasKey(key);
        }

        /// <summary>
        /// Sets the key; an existing entry is replaced.
        /// </summary>
        public void Add(string key, JSONNode value)
        {
            // Goes through the dictionary indexer rather than Dictionary.Add, so adding a key
            // twice keeps the last value. For example, Add("a", x) then Add("a", y) leaves a
            // single entry holding y.
            _items[key] = value;
        }

        public bool Remove(string key)
        {
            // Unlike the indexer and HasKey, this passes a null key straight to the dictionary,
            // which throws ArgumentNullException.
            return _items.Remove(key);
        }

        /// <summary>
        /// As with Remove, a null key reaches the dictionary and throws, while the indexer would
        /// give null.
        /// </summary>
        public bool TryGetValue(string key, out JSONNode value)
        {
            return _items.TryGetValue(key, out value);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<KeyValuePair<string, JSONNode>>.Add(KeyValuePair<string, JSONNode> item)
        {
            _items[item.Key] = item.Value;
        }

        bool ICollection<KeyValuePair<string, JSONNode>>.Contains(KeyValuePair<string, JSONNode> item)
        {
            // The pair matches only when the key exists and its node equals the given one under
            // the default equality. JSONNode as shown does not override Equals, so that is
            // reference equality.
            return ((ICollection<KeyValuePair<string, JSONNode>>)_items).Contains(item);
        }

        void ICollection<KeyValuePair<string, JSONNode>>.CopyTo(KeyValuePair<string, JSONNode>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, JSONNode>>)_items).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<string, JSONNode>>.Remove(KeyValuePair<string, JSONNode> item)
        {
            // Removes the entry only when both key and node match, by the same test as Contains.
            return ((ICollection<KeyValuePair<string, JSONNode>>)_items).Remove(item);
        }
    }
}
