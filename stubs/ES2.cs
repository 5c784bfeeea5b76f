// Stand-in for Easy Save 2 (ES2): a working replacement keeping the values as JSON in files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// An identifier is "key" (kept in the file save.json) or "file?tag=key". Every call reads the file
/// again, so a second start of the program finds what the first saved.
/// </summary>
public static class ES2
{
	public const string DefaultFile = "save.json";

	static string Locate(string identifier, out string tag)
	{
		string file = DefaultFile;
		tag = identifier;
		int q = identifier.IndexOf("?tag=", StringComparison.Ordinal);
		if (q >= 0) { file = identifier.Substring(0, q); tag = identifier.Substring(q + 5); }
		return Path.Combine(Application.persistentDataPath ?? "", file);
	}

	static JObject Read(string path)
	{
		try { return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject(); }
		catch (Exception e) { throw new ES2Exception("Cannot read " + path + ": " + e.Message); }
	}

	public static void Save<T>(T param, string identifier)
	{
		string tag;
		string path = Locate(identifier, out tag);
		JObject data = Read(path);
		data[tag] = param == null ? JValue.CreateNull() : JToken.FromObject(param);
		try
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path + ".tmp", data.ToString());
			File.Move(path + ".tmp", path, true);
		}
		catch (Exception e) { throw new ES2Exception("Cannot write " + path + ": " + e.Message); }
	}

	public static bool Exists(string identifier)
	{
		string tag;
		string path = Locate(identifier, out tag);
		return File.Exists(path) && Read(path)[tag] != null;
	}

	public static T Load<T>(string identifier)
	{
		string tag;
		string path = Locate(identifier, out tag);
		JToken token = Read(path)[tag];
		if (token == null) throw new ES2Exception("No data for " + identifier + " in " + path);
		try { return token.ToObject<T>(); }
		catch (Exception e) { throw new ES2Exception("Cannot load " + identifier + ": " + e.Message); }
	}

	public static T[] LoadArray<T>(string identifier) { return Load<T[]>(identifier); }

	public static List<T> LoadList<T>(string identifier) { return Load<List<T>>(identifier); }
}

public class ES2Exception : Exception
{
	public ES2Exception(string message) : base(message) { }
}
