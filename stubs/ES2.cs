// Stand-in for Easy Save 2 (ES2): a working replacement keeping the values as JSON in one file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Each key is kept in the file save.json. Every call reads the file
/// again, so a second start of the program finds what the first saved.
/// </summary>
public static class ES2
{
	const string DefaultFile = "save.json";

	static string Locate()
	{
		return Path.Combine(Application.persistentDataPath ?? "", DefaultFile);
	}

	static JObject Read(string path)
	{
		try { return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject(); }
		catch (Exception e) { throw new ES2Exception("Cannot read " + path + ": " + e.Message); }
	}

	public static void Save<T>(T param, string identifier)
	{
		string path = Locate();
		JObject data = Read(path);
		data[identifier] = param == null ? JValue.CreateNull() : JToken.FromObject(param);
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
		string path = Locate();
		return File.Exists(path) && Read(path)[identifier] != null;
	}

	public static T Load<T>(string identifier)
	{
		string path = Locate();
		JToken token = Read(path)[identifier];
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
