// Stands in for the rest of the LitJson fork copied in src/LitJson (JsonMapper, JsonData, IJsonWrapper, JsonWriter,
// JsonIgnore), on System.Text.Json: ToJson writes an object's public fields and properties (by runtime type, enums as
// numbers, members marked [JsonIgnore(Serializing)] left out); ToObject<T> fills a T the same way; ToObject reads any
// JSON into a JsonData tree (numbers as int, else long, else double).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
        public JsonIgnoreAttribute(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }

        public JsonIgnoreWhen Usage { get; private set; }
    }

    // A JSON node a mapper can build; JsonData is the one this stand-in builds.
    public interface IJsonWrapper
    {
        string ToJson();
    }

    // Named by the exporter delegates copied in src/LitJson; the mapper here writes through System.Text.Json.
    public class JsonWriter
    {
    }

    public static class JsonMapper
    {
        static readonly JsonSerializerOptions options = CreateOptions();

        static JsonSerializerOptions CreateOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ApplyJsonIgnore);
            var o = new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
            o.Converters.Add(new JsonDataConverter());
            return o;
        }

        static void ApplyJsonIgnore(JsonTypeInfo typeInfo)
        {
            foreach (JsonPropertyInfo property in typeInfo.Properties)
            {
                var member = property.AttributeProvider as MemberInfo;
                JsonIgnoreAttribute ignore = member == null ? null : member.GetCustomAttribute<JsonIgnoreAttribute>();
                if (ignore == null)
                {
                    continue;
                }
                if ((ignore.Usage & JsonIgnoreWhen.Serializing) != 0)
                {
                    property.ShouldSerialize = (obj, value) => false;
                }
                if ((ignore.Usage & JsonIgnoreWhen.Deserializing) != 0)
                {
                    property.Set = null;
                }
            }
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), options);
        }

        public static JsonData ToObject(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return JsonData.From(doc.RootElement);
            }
        }

        public static T ToObject<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }

        sealed class JsonDataConverter : JsonConverter<JsonData>
        {
            public override JsonData Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                using (JsonDocument doc = JsonDocument.ParseValue(ref reader))
                {
                    return JsonData.From(doc.RootElement);
                }
            }

            public override void Write(Utf8JsonWriter writer, JsonData value, JsonSerializerOptions options)
            {
                value.Write(writer);
            }
        }
    }
}
