/*
 * Entry point of the JSON library: text to node tree or to typed objects, and any object or node
 * tree back to JSON text. System.Text.Json does the reading and writing; plain objects are mapped
 * through Encoding.JsonFx.ObjectEncoder (public fields and properties by name).
 */
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

namespace Alsanor.Foundation.Json
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>
        /// Parses the text into a node tree. Null, empty or blank text and the literal null give null;
        /// text that is not JSON throws a JsonException.
        /// </summary>
        public static JSONNode Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            using (JsonDocument document = JsonDocument.Parse(json, ReadOptions))
            {
                return ToNode(document.RootElement);
            }
        }

        /// <summary>
        /// Parses the text and maps it onto T (see ObjectEncoder.FromNode). Null or blank text gives default(T).
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            object result = ObjectEncoder.FromNode(Deserialize(json), typeof(T));
            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// Compact JSON text of a node tree, dictionary, list, primitive or plain object; null gives "null".
        /// </summary>
        public static string Serialize(object value)
        {
            return Serialize(value, false, 4, ' ');
        }

        /// <summary>
        /// JSON text of the value; when pretty, nested lines are indented by indentSize times indentChar
        /// (a space or a tab).
        /// </summary>
        public static string Serialize(object value, bool pretty, int indentSize = 4, char indentChar = ' ')
        {
            var options = new JsonWriterOptions
            {
                Indented = pretty,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            if (pretty)
            {
                options.IndentCharacter = indentChar == '\t' ? '\t' : ' ';
                options.IndentSize = Math.Max(0, Math.Min(127, indentSize));
            }
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    Write(writer, ObjectEncoder.ToNode(value));
                }
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static class Factory
        {
            public static JSONObject CreateObject()
            {
                return new JSONObject();
            }

            public static JSONNode CreateObjectAsNode()
            {
                return new JSONObject();
            }

            public static JSONArray CreateArray()
            {
                return new JSONArray();
            }
        }

        private static JSONNode ToNode(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj[property.Name] = ToNode(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(ToNode(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONValue(element.GetString());
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? new JSONValue(l) : new JSONValue(element.GetDouble());
                case JsonValueKind.True:
                    return new JSONValue(true);
                case JsonValueKind.False:
                    return new JSONValue(false);
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, JSONNode node)
        {
            JSONObject obj = node as JSONObject;
            JSONArray array = node as JSONArray;
            JSONValue value = node as JSONValue;
            if (obj != null)
            {
                writer.WriteStartObject();
                foreach (var pair in obj)
                {
                    writer.WritePropertyName(pair.Key);
                    Write(writer, pair.Value);
                }
                writer.WriteEndObject();
            }
            else if (array != null)
            {
                writer.WriteStartArray();
                foreach (JSONNode item in array)
                    Write(writer, item);
                writer.WriteEndArray();
            }
            else if (value == null)
                writer.WriteNullValue();
            else if (value.Value is string)
                writer.WriteStringValue((string)value.Value);
            else if (value.Value is bool)
                writer.WriteBooleanValue((bool)value.Value);
            else if (value.Value is long)
                writer.WriteNumberValue((long)value.Value);
            else if (double.IsFinite((double)value.Value))
                writer.WriteNumberValue((double)value.Value);
            else
                writer.WriteNullValue();
        }
    }
}
