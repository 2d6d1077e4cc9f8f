/*
 * Holds LitJson's internal parser conditions, the shapes of the exporter and importer delegates,
 * per-member reflection metadata and the factory delegate that returns IJsonWrapper nodes.
 */
using System;
using System.Reflection;

namespace LitJson
{
	internal enum Condition
	{
		InArray = 0,
		InObject = 1,
		NotAProperty = 2,
		Property = 3,
		Value = 4
	}

	internal delegate void ExporterFunc(object obj, JsonWriter writer);

	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	internal delegate object ImporterFunc(object input);

	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

	/// <summary>
	/// Flag values combine: Serializing | Deserializing gives 3, which has no name of its own.
	/// </summary>
	[Flags]
	public enum JsonIgnoreWhen
	{
		Never = 0,
		Serializing = 1,
		Deserializing = 2
	}

	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
	}

	public delegate IJsonWrapper WrapperFactory();
}
