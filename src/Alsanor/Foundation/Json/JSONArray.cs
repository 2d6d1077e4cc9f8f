/*
 * A JSON array of child nodes (null for JSON null), usable as IList<JSONNode>.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Foundation.Json
{
    /// <summary>
    /// Wraps a List of children, so positions start at 0 and elements keep the order they were
    /// added or inserted in; null elements stand for JSON null.
    /// </summary>
    public class JSONArray : JSONNode, IList<JSONNode>
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        /// <summary>
        /// Unlike the base indexer, which gives null on a node that is no array, an index outside
        /// 0..Count-1 here throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        bool ICollection<JSONNode>.IsReadOnly
        {
            get { return false; }
        }

        public void Add(JSONNode item)
        {
            _items.Add(item);
        }

        public void Insert(int index, JSONNode item)
        {
            _items.Insert(index, item);
        }

        /// <summary>
        /// Removes the given node itself (compared by reference).
        /// </summary>
        public bool Remove(JSONNode item)
        {
            // Only the first matching position is removed, found through the same reference search
            // as IndexOf.
            int index = IndexOf(item);
            if (index < 0)
                return false;
            _items.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        /// <summary>
        /// Compares by reference, not by value: two JSONValue nodes holding the same number are
        /// different items. A null item finds the first JSON null element, since
        /// ReferenceEquals(null, null) is true.
        /// </summary>
        public int IndexOf(JSONNode item)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (ReferenceEquals(_items[i], item))
                    return i;
            }
            return -1;
        }

        public bool Contains(JSONNode item)
        {
            return IndexOf(item) >= 0;
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void CopyTo(JSONNode[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Hands out the list's own enumerator, so adding or removing elements while a foreach runs
        /// over the array throws InvalidOperationException.
        /// </summary>
        public IEnumerator<JSONNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
