/*
 * Maps plain objects to JSON node trees and back, the JsonFx way: public fields and properties by
 * name, lists and arrays as JSON arrays, dictionaries (string, number or enum keys) as JSON objects,
 * enums as their number (read back from a number or a name).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Alsanor.Foundation.Json.Encoding.JsonFx
{
    /// <summary>
    /// Mapping is by reflection on public members. ToNode and FromNode follow the same rules, so a
    /// value written by one is read back by the other.
    /// </summary>
    public static class ObjectEncoder
    {
        /// <summary>
        /// ToNode throws once a value sits more than 64 levels below the root, so a
        /// self-referencing object fails instead of recursing forever. FromNode has no such limit.
        /// </summary>
        private const int MaxDepth = 64;

        /// <summary>
        /// The node tree of a value; a node is taken as it is and null stays null.
        /// </summary>
        public static JSONNode ToNode(object value)
        {
            return ToNode(value, 0);
        }

        /// <summary>
        /// The value of the given type read from a node. JSON null or a node of the wrong shape gives
        /// null (default for value types); object keys without a matching member are skipped.
        /// </summary>
        public static object FromNode(JSONNode node, Type type)
        {
            // A node type gives the node itself only when it already has that type; asking for a
            // JSONObject from an array gives null.
            if (typeof(JSONNode).IsAssignableFrom(type))
                return type.IsInstanceOfType(node) ? node : null;
            // JSON null arrives here as a null node: int gives 0, int? gives null and classes give
            // null.
            if (node == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            Type underlying = Nullable.GetUnderlyingType(type);
            // Unwrapping here means int? reads a number just like int does.
            if (underlying != null)
                return FromNode(node, underlying);
            // For object, ToPlain builds plain values, List<object> and Dictionary<string,
            // object>.
            if (type == typeof(object))
                return ToPlain(node);
            JSONValue value = node as JSONValue;
            if (type == typeof(string))
                return node.AsString();
            // The enum goes through ParseKey, so both "2" and a member name (in any case) are
            // accepted.
            if (type.IsEnum)
                return ParseKey(node.AsString(), type);
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (type == typeof(bool))
                    return node.AsBoolean();
                if (type == typeof(char))
                {
                    string s = node.AsString();
                    return string.IsNullOrEmpty(s) ? '\0' : s[0];
                }
                // Floating types go through double and all other primitives through long.
                // Convert.ChangeType throws OverflowException when a number does not fit, such as
                // 300 read into a byte.
                if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                    return Convert.ChangeType(node.AsDouble(), type, CultureInfo.InvariantCulture);
                return Convert.ChangeType(node.AsLong(), type, CultureInfo.InvariantCulture);
            }
            // This reads back the round-trip "o" text that ToNode writes. Text that is not a date
            // throws FormatException.
            if (type == typeof(DateTime))
                return DateTime.Parse(node.AsString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // Any remaining type cannot come from a scalar, so a string where an array or object
            // is expected gives null.
            if (value != null)
                return null;

            JSONArray array = node as JSONArray;
            if (type.IsArray)
            {
                if (array == null)
                    return null;
                Type elementType = type.GetElementType();
                Array result = Array.CreateInstance(elementType, array.Count);
                for (int i = 0; i < array.Count; i++)
                    result.SetValue(FromNode(array[i], elementType), i);
                return result;
            }
            // Dictionaries are tested before IEnumerable<> because every dictionary is also an
            // enumerable of pairs.
            Type[] dictionaryArgs = GenericArguments(type, typeof(IDictionary<,>));
            if (dictionaryArgs != null)
            {
                JSONObject obj = node as JSONObject;
                if (obj == null)
                    return null;
                // An interface such as IDictionary<string, int> becomes a Dictionary<,>. A
                // concrete type needs a parameterless constructor.
                Type concrete = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(dictionaryArgs) : type;
                var dictionary = (IDictionary)Activator.CreateInstance(concrete);
                foreach (var pair in obj)
                    dictionary[ParseKey(pair.Key, dictionaryArgs[0])] = FromNode(pair.Value, dictionaryArgs[1]);
                return dictionary;
            }
            Type[] listArgs = GenericArguments(type, typeof(IEnumerable<>));
            if (listArgs != null)
            {
                if (array == null)
                    return null;
                // An interface such as IList<T> becomes a List<T>. Strings and arrays never reach
                // here because they are handled above.
                Type concrete = type.IsInterface ? typeof(List<>).MakeGenericType(listArgs) : type;
                object list = Activator.CreateInstance(concrete);
                MethodInfo add = concrete.GetMethod("Add", new[] { listArgs[0] });
                foreach (JSONNode item in array)
                    add.Invoke(list, new[] { FromNode(item, listArgs[0]) });
                return list;
            }
            // Anything else is read as a plain object; a node that is not a JSONObject gives null.
            return FromObject(node as JSONObject, type);
        }

        private static object FromObject(JSONObject obj, Type type)
        {
            if (obj == null)
                return null;
            // Passing true allows a non-public parameterless constructor.
            object result = Activator.CreateInstance(type, true);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            foreach (var pair in obj)
            {
                // An exact name match is tried first, then one ignoring case. A key "USER_ID"
                // fills user_id only on the second try; keys with no match are skipped.
                MemberInfo member = FindMember(type, pair.Key, flags)
                    ?? FindMember(type, pair.Key, flags | BindingFlags.IgnoreCase);
                FieldInfo field = member as FieldInfo;
                PropertyInfo property = member as PropertyInfo;
                if (field != null)
                    field.SetValue(result, FromNode(pair.Value, field.FieldType));
                else if (property != null)
                    property.SetValue(result, FromNode(pair.Value, property.PropertyType));
            }
            return result;
        }

        private static MemberInfo FindMember(Type type, string name, BindingFlags flags)
        {
            FieldInfo field = type.GetField(name, flags);
            // Readonly and const fields cannot be set, so the lookup falls through to a property
            // of that name.
            if (field != null && !field.IsInitOnly && !field.IsLiteral)
                return field;
            PropertyInfo property = type.GetProperty(name, flags);
            // A property with a private setter is accepted; indexers are not.
            if (property != null && property.GetSetMethod(true) != null && property.GetIndexParameters().Length == 0)
                return property;
            return null;
        }

        private static object ParseKey(string key, Type type)
        {
            if (type == typeof(string))
                return key;
            if (type.IsEnum)
            {
                long number;
                // A numeric key gives the enum value even when no member has that number, for
                // example 7. Otherwise the name is parsed ignoring case, and an unknown name
                // throws.
                if (long.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    return Enum.ToObject(type, number);
                return Enum.Parse(type, key, true);
            }
            // Other key types convert from text, so "42" becomes 42 for int. Text that cannot
            // convert throws.
            return Convert.ChangeType(key, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The type arguments of the generic interface the type is or implements, or null.
        /// </summary>
        private static Type[] GenericArguments(Type type, Type genericInterface)
        {
            // The type itself is checked first, so IEnumerable<int> yields int. Otherwise the
            // first matching interface found is used.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
                return type.GetGenericArguments();
            foreach (Type candidate in type.GetInterfaces())
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == genericInterface)
                    return candidate.GetGenericArguments();
            }
            return null;
        }

        private static object ToPlain(JSONNode node)
        {
            // ToPlain is only called with a non-null node.
            JSONValue value = node as JSONValue;
            if (value != null)
                return value.Value;
            JSONArray array = node as JSONArray;
            if (array != null)
            {
                var list = new List<object>();
                foreach (JSONNode item in array)
                    list.Add(ToPlain(item));
                return list;
            }
            var dictionary = new Dictionary<string, object>();
            foreach (var pair in (JSONObject)node)
                dictionary[pair.Key] = ToPlain(pair.Value);
            return dictionary;
        }

        private static JSONNode ToNode(object value, int depth)
        {
            if (depth > MaxDepth)
                throw new InvalidOperationException("JSON: object graph is too deep (a cycle?)");
            // A null value gives a null node, which JSON.Write writes as null.
            if (value == null)
                return null;
            JSONNode node = value as JSONNode;
            if (node != null)
                return node;
            string text = value as string;
            if (text != null)
                return new JSONValue(text);
            if (value is bool)
                return new JSONValue((bool)value);
            if (value is char)
                return new JSONValue(value.ToString());
            if (value is float)
                return new JSONValue((float)value);
            // ulong goes through double because values above long.MaxValue would overflow
            // Convert.ToInt64.
            if (value is double || value is decimal || value is ulong)
                return new JSONValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            // Enums are written as their number, e.g. a member with value 2 gives 2, and FromNode
            // reads that number back.
            if (value is Enum || value.GetType().IsPrimitive)
                return new JSONValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            // The "o" format keeps the DateTimeKind, so FromNode with RoundtripKind restores it.
            if (value is DateTime)
                return new JSONValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));

            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var obj = new JSONObject();
                foreach (DictionaryEntry entry in dictionary)
                    obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToNode(entry.Value, depth + 1);
                return obj;
            }
            // This is tested after dictionaries, since every IDictionary is also IEnumerable;
            // strings were handled above.
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                var array = new JSONArray();
                foreach (object item in enumerable)
                    array.Add(ToNode(item, depth + 1));
                return array;
            }

            var result = new JSONObject();
            // Fields are written before properties, so a property with the same name as a field
            // replaces the field's entry.
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                result[field.Name] = ToNode(field.GetValue(value), depth + 1);
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // GetGetMethod() without an argument only finds public getters, so write-only and
                // private-getter properties are left out.
                if (property.GetGetMethod() != null && property.GetIndexParameters().Length == 0)
                    result[property.Name] = ToNode(property.GetValue(value), depth + 1);
            }
            return result;
        }
    }
}
