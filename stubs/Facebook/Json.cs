// Stands in for Facebook.MiniJSON.Json, the SDK's small JSON reader and writer, on System.Text.Json: Deserialize gives
// Dictionary<string, object>, List<object>, long, double, string, bool or null (null for text that is not JSON);
// Serialize writes dictionaries, lists, strings, numbers, bools and null, and any other value as its string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = Read(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            if (value == null)
            {
                w.WriteNullValue();
            }
            else if (value is string || value is char)
            {
                w.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (value is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IList)
            {
                w.WriteStartArray();
                foreach (object item in (IList)value)
                {
                    Write(w, item);
                }
                w.WriteEndArray();
            }
            else if (value is float || value is double || value is decimal)
            {
                // A float is widened to double before its round-trip text is taken, so 0.1f is
                // written as 0.10000000149011612, whereas MiniJSON writes the float's own
                // round-trip text, 0.1.
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsFinite(d))
                {
                    w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture));
                }
                else
                {
                    w.WriteNullValue();
                }
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is ulong)
            {
                w.WriteNumberValue((ulong)value);
            }
            else
            {
                w.WriteStringValue(value.ToString());
            }
        }
    }
}
