/*
 * Routes JSON through LitJson after registering conversions that write float and long as double
 * and read double as float and int as long.
 */
using System;

using LitJson;

public class JsonMapper{
	/// <summary>
	/// Runs once before the first use of any member, so the conversions are in place before
	/// ToObject or ToJson.
	/// </summary>
	static JsonMapper()
	{
		LitJson.JsonMapper.RegisterExporter(delegate(float obj, JsonWriter writer)
		{
			writer.Write(Convert.ToDouble(obj));
		});
		LitJson.JsonMapper.RegisterExporter(delegate(long obj, JsonWriter writer)
		{
			writer.Write(Convert.ToDouble(obj));
		});
		LitJson.JsonMapper.RegisterExporter(delegate(long obj, JsonWriter writer)
		{
			writer.Write(Convert.ToDouble(obj));
		});
		// Lets JSON numbers parsed as double fill float fields, and ints fill long fields.
		LitJson.JsonMapper.RegisterImporter(delegate(double input)
		{
			return Convert.ToSingle(input);
		});
		LitJson.JsonMapper.RegisterImporter(delegate(int input)
		{
			return Convert.ToInt64(input);
		});
	}

	public static T ToObject<T>(string json)
	{
		return LitJson.JsonMapper.ToObject<T>(json);
	}

	public static string ToJson(object obj)
	{
		return LitJson.JsonMapper.ToJson(obj);
	}

	public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
	{
		LitJson.JsonMapper.RegisterImporter(importer);
	}
}
