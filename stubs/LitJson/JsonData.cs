// Stands in for LitJson's JsonData: one JSON value (object with its keys in order, array, string, number, bool or
// null), read by key or index and cast to the primitive it holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public class JsonData : IJsonWrapper
    {
        readonly object value;

        JsonData(object value)
        {
            this.value = value;
        }

        internal static JsonData From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var members = new OrderedDictionary<string, JsonData>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        members[p.Name] = From(p.Value);
                    }
                    return new JsonData(members);
                case JsonValueKind.Array:
                    var items = new List<JsonData>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        items.Add(From(item));
                    }
                    return new JsonData(items);
                case JsonValueKind.String:
                    return new JsonData(e.GetString());
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (e.TryGetInt32(out i))
                        {
                            return new JsonData(i);
                        }
                        if (e.TryGetInt64(out l))
                        {
                            return new JsonData(l);
                        }
                    }
                    return new JsonData(e.GetDouble());
                case JsonValueKind.True:
                    return new JsonData(true);
                case JsonValueKind.False:
                    return new JsonData(false);
                default:
                    return new JsonData(null);
            }
        }

        public int Count
        {
            get
            {
                if (value is OrderedDictionary<string, JsonData> members)
                {
                    return members.Count;
                }
                if (value is List<JsonData> items)
                {
                    return items.Count;
                }
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        public JsonData this[string key]
        {
            get
            {
                if (value is OrderedDictionary<string, JsonData> members)
                {
                    return members[key];
                }
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (value is List<JsonData> items)
                {
                    return items[index];
                }
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
        }

        public static explicit operator int(JsonData data)
        {
            return Convert.ToInt32(data.Number(), CultureInfo.InvariantCulture);
        }

        public static explicit operator long(JsonData data)
        {
            return Convert.ToInt64(data.Number(), CultureInfo.InvariantCulture);
        }

        public static explicit operator double(JsonData data)
        {
            return Convert.ToDouble(data.Number(), CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(JsonData data)
        {
            if (data.value is bool b)
            {
                return b;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
        }

        public static explicit operator string(JsonData data)
        {
            if (data.value == null || data.value is string)
            {
                return (string)data.value;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold a string");
        }

        object Number()
        {
            if (value is int || value is long || value is double)
            {
                return value;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold a number");
        }

        public string ToJson()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal void Write(Utf8JsonWriter w)
        {
            switch (value)
            {
                case null:
                    w.WriteNullValue();
                    break;
                case OrderedDictionary<string, JsonData> members:
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, JsonData> member in members)
                    {
                        w.WritePropertyName(member.Key);
                        member.Value.Write(w);
                    }
                    w.WriteEndObject();
                    break;
                case List<JsonData> items:
                    w.WriteStartArray();
                    foreach (JsonData item in items)
                    {
                        item.Write(w);
                    }
                    w.WriteEndArray();
                    break;
                case string s:
                    w.WriteStringValue(s);
                    break;
                case bool b:
                    w.WriteBooleanValue(b);
                    break;
                case int i:
                    w.WriteNumberValue(i);
                    break;
                case long l:
                    w.WriteNumberValue(l);
                    break;
                default:
                    w.WriteNumberValue((double)value);
                    break;
            }
        }

        public override string ToString()
        {
            if (value is OrderedDictionary<string, JsonData> || value is List<JsonData>)
            {
                return ToJson();
            }
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
