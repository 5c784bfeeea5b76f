// Stand-in for the web-service kit's JSON class: JsonEncode/JsonDecode on Newtonsoft.Json, objects as Hashtable, arrays as ArrayList, numbers as double.
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
	/// <summary>Text for a Hashtable/ArrayList/string/number/bool/null tree (null when it cannot be written).</summary>
	public static string JsonEncode(object json)
	{
		try { return JsonConvert.SerializeObject(json); }
		catch (JsonException) { return null; }
	}

	/// <summary>Hashtable, ArrayList, string, double, bool or null; null also for text that is not JSON.</summary>
	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
			{
				JToken token = JToken.ReadFrom(reader);
				if (reader.Read()) return null;
				return Convert(token);
			}
		}
		catch (JsonException) { return null; }
	}

	static object Convert(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = Convert(p.Value);
				return table;
			case JTokenType.Array:
				ArrayList list = new ArrayList();
				foreach (JToken item in (JArray)token) list.Add(Convert(item));
				return list;
			case JTokenType.Integer:
			case JTokenType.Float:
				return System.Convert.ToDouble(((JValue)token).Value, System.Globalization.CultureInfo.InvariantCulture);
			case JTokenType.Boolean:
				return (bool)token;
			case JTokenType.String:
				return (string)token;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return token.ToString();
		}
	}
}
