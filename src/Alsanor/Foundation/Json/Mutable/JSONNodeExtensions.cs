/*
 * Building node trees in place: Add(key, value) sets a key of an object node to any value
 * (a node, a primitive, a list, a dictionary or a plain object, mapped as JSON.Serialize maps it).
 */
using System;
using Alsanor.Foundation.Json.Encoding.JsonFx;

namespace Alsanor.Foundation.Json.Mutable
{
    public static class JSONNodeExtensions
    {
        /// <summary>
        /// Sets the key (an existing entry is replaced); throws when the node is no object.
        /// </summary>
        public static void Add(this JSONNode node, string key, object value)
        {
            node[key] = ObjectEncoder.ToNode(value);
        }
    }
}
