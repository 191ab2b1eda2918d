using System.Collections.Generic;
using System.Globalization;
using LitJson;

/// <summary>
/// Reads the parameter strings of the master data. A parameter string is a JSON object of
/// key/value pairs, e.g. {"type":"attack","tgt_count":"2"}; a list parameter is a JSON array of
/// such objects.
/// </summary>
public class StringParser
{
	/// <summary>
	/// The value under key as text, or null when the key is missing or the string is not such an
	/// object.
	/// </summary>
	public static string Parse(string str, string key)
	{
		JsonData data = ToJsonData(str);
		if (data == null || !data.IsObject || !data.ContainsKey(key) || data[key] == null)
		{
			return null;
		}
		return ValueToString(data[key]);
	}

	/// <summary>
	/// One dictionary per object of the list; an empty or unreadable string gives an empty list.
	/// </summary>
	public static List<Dictionary<string, string>> ParseOfListValue(string str)
	{
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		JsonData data = ToJsonData(str);
		if (data == null || !data.IsArray)
		{
			return list;
		}
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i] == null || !data[i].IsObject)
			{
				continue;
			}
			Dictionary<string, string> dic = new Dictionary<string, string>();
			foreach (string key in data[i].Keys)
			{
				dic[key] = data[i][key] == null ? null : ValueToString(data[i][key]);
			}
			list.Add(dic);
		}
		return list;
	}

	/// <summary>
	/// 0 when the text is not a number.
	/// </summary>
	public static float String2Float(string str)
	{
		float value;
		return float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	/// <summary>
	/// The element named (e.g. "red"); a text that names no element gives trigger, the element of
	/// whatever set the value off.
	/// </summary>
	public static ELEMENT String2Element(string str, ELEMENT trigger)
	{
		ELEMENT elem = ElementUtil.element(str);
		return (elem == ELEMENT.NONE && str != "none") ? trigger : elem;
	}

	/// <summary>
	/// A diver type name ("balance", "attack", "heal", "guard", or the diver table's "Balance",
	/// "Fighter", "Healer", "Guardian"); "self" gives the type of the
	/// skill's own diver, and any other text NONE.
	/// </summary>
	public static DiverObject.DIVER_TYPE String2DiverType(string str, DiverObject.DIVER_TYPE self)
	{
		switch (str)
		{
		case "self":	return self;
		case "Balance":
		case "balance":	return DiverObject.DIVER_TYPE.BALANCE;
		case "Fighter":
		case "attack":	return DiverObject.DIVER_TYPE.ATTACK;
		case "Healer":
		case "heal":	return DiverObject.DIVER_TYPE.HEAL;
		case "Guardian":
		case "guard":	return DiverObject.DIVER_TYPE.GUARD;
		}
		return DiverObject.DIVER_TYPE.NONE;
	}

	/// <summary>
	/// A status name ("life", "attack", "heal"); any other text gives NONE.
	/// </summary>
	public static DiverObject.STATUS_TYPE String2StatusType(string str)
	{
		switch (str)
		{
		case "life":	return DiverObject.STATUS_TYPE.LIFE;
		case "attack":	return DiverObject.STATUS_TYPE.ATTACK;
		case "heal":	return DiverObject.STATUS_TYPE.HEAL;
		}
		return DiverObject.STATUS_TYPE.NONE;
	}

	private static JsonData ToJsonData(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}
		try
		{
			return LitJson.JsonMapper.ToObject(str);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static string ValueToString(JsonData value)
	{
		if (value.IsString)
		{
			return (string)value;
		}
		if (value.IsDouble)
		{
			return ((double)value).ToString(CultureInfo.InvariantCulture);
		}
		return value.ToJson();
	}
}
