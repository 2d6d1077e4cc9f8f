/*
 * A node of a JSON tree: an object (JSONObject), an array (JSONArray) or a plain value (JSONValue).
 * JSON null is kept as a C# null. The getters take a key and a default and are lenient: a number
 * written as a string reads as a number and a number reads as a string. ToString() gives compact JSON
 * for objects and arrays and the plain text of a value (a string without quotes).
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Foundation.Json
{
    public abstract class JSONNode
    {
        /// <summary>
        /// The child under the key, or null when this is no object or the key is missing.
        /// </summary>
        public virtual JSONNode this[string key]
        {
            get { return null; }
            set { throw new InvalidOperationException("JSON node is not an object"); }
        }

        /// <summary>
        /// The element at the index, or null when this is no array.
        /// </summary>
        public virtual JSONNode this[int index]
        {
            get { return null; }
            set { throw new InvalidOperationException("JSON node is not an array"); }
        }

        public virtual bool HasKey(string key)
        {
            return false;
        }

        public JSONNode GetNode(string key)
        {
            return this[key];
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            JSONNode node = this[key];
            return node == null ? defaultValue : node.AsInt(defaultValue);
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            JSONNode node = this[key];
            return node == null ? defaultValue : node.AsLong(defaultValue);
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            JSONNode node = this[key];
            return node == null ? defaultValue : node.AsFloat(defaultValue);
        }

        public bool GetBoolean(string key, bool defaultValue = false)
        {
            JSONNode node = this[key];
            return node == null ? defaultValue : node.AsBoolean(defaultValue);
        }

        public string GetString(string key, string defaultValue = null)
        {
            JSONNode node = this[key];
            return node == null ? defaultValue : node.AsString();
        }

        /// <summary>
        /// The array under the key; the default when it is missing or no array.
        /// </summary>
        public JSONArray GetCollection(string key, JSONArray defaultValue = null)
        {
            return this[key] as JSONArray ?? defaultValue;
        }

        /// <summary>
        /// The object under the key; null when it is missing or no object.
        /// </summary>
        public IDictionary<string, JSONNode> GetDictionary(string key)
        {
            return this[key] as JSONObject;
        }

        public virtual int AsInt(int defaultValue = 0)
        {
            return defaultValue;
        }

        public virtual long AsLong(long defaultValue = 0)
        {
            return defaultValue;
        }

        public virtual float AsFloat(float defaultValue = 0f)
        {
            return (float)AsDouble(defaultValue);
        }

        public virtual double AsDouble(double defaultValue = 0d)
        {
            return defaultValue;
        }

        public virtual bool AsBoolean(bool defaultValue = false)
        {
            return defaultValue;
        }

        /// <summary>
        /// The text of a value; an object or array gives its JSON text.
        /// </summary>
        public virtual string AsString()
        {
            return ToString();
        }

        public JSONArray AsCollection()
        {
            return this as JSONArray;
        }

        public IDictionary<string, JSONNode> AsDictionary()
        {
            return this as JSONObject;
        }

        public bool IsCollection()
        {
            return this is JSONArray;
        }

        public bool IsDictionary()
        {
            return this is JSONObject;
        }

        public override string ToString()
        {
            return JSON.Serialize(this);
        }

        public static explicit operator string(JSONNode node)
        {
            return node == null ? null : node.AsString();
        }
    }
}
