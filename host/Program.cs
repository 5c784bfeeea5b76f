// The start: boots the game, builds each screen's objects, runs frames, takes typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Boot(args.Length > 0 ? args[0] : null);
		Engine.Frame(); // the first screen's Start runs before it is printed
		Console.WriteLine(Show());
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			string reply = Command(line);
			if (reply != null) Console.WriteLine(reply);
			RealTime(1f);
			Console.WriteLine(Show());
		}
	}

	/// <summary>The data folder comes from RAILS_DATA, else a folder in the user's home.</summary>
	public static void Boot(string firstScreen = null)
	{
		Screen.width = 768;
		Screen.height = 1024;
		string data = Environment.GetEnvironmentVariable("RAILS_DATA");
		if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rails-puzzle");
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Screens.Register();
		Engine.Building = true;
		Screens.Managers();
		Engine.Building = false;
		Engine.AwakeBuilt();
		Application.LoadLevel("MainMenu");
		Engine.Frame();
		if (firstScreen != null)
		{
			Application.LoadLevel(firstScreen);
			Engine.Frame();
		}
	}

	/// <summary>About a second of frames in real time, so that web requests can come back.</summary>
	static void RealTime(float seconds)
	{
		Engine.Run(seconds);
		// A screen loaded by the last frame gets its Start before it is printed or pressed.
		if (Time.timeSinceLevelLoad == 0f) Engine.Frame();
	}

	/// <summary>Runs one typed command; returns a line to print, or null.</summary>
	public static string Command(string line)
	{
		string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = p.Length > 1 ? line.Substring(line.IndexOf(' ') + 1) : string.Empty;
		switch (p[0])
		{
			case "press": return Press(p[1], p.Length > 2 ? p[2] : null);
			case "click":
				GameObject clicked = Find(rest);
				if (clicked == null) return "no object " + rest;
				clicked.SendMessage("OnClick");
				return null;
			case "key":
				Engine.PressKey(KeyCode.Escape);
				return null;
			case "touch": return Finger("OnMouseDown", p);
			case "drag": return Finger("OnMouseEnter", p);
			case "release": return Finger("OnMouseUp", null);
			case "button":
				Engine.ClickGuiButton(rest);
				return null;
			case "type":
				string[] typed = line.Split(' ', 3);
				Engine.TypeGuiText(int.Parse(typed[1]), typed.Length > 2 ? typed[2] : string.Empty);
				return null;
			case "wait":
				Engine.Run(float.Parse(p[1], CultureInfo.InvariantCulture));
				return null;
			case "load":
				Application.LoadLevel(p[1]);
				return null;
			case "look": return Look(rest);
			case "show": return null;
			case "generate":
				GameObject generator = new GameObject("Generator");
				generator.AddComponent<MapGenerator>().MassGeneratePuzzles(int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3]), int.Parse(p[4]), int.Parse(p[5]));
				UnityEngine.Object.Destroy(generator);
				return null;
			default: return "unknown command " + p[0];
		}
	}

	/// <summary>A tap on the active button that sends this message (with this parameter) to the screen.</summary>
	public static string Press(string message, string parameter)
	{
		foreach (tk2dButton button in Components<tk2dButton>())
		{
			if (button.messageName == message && (parameter == null || button.parameter == parameter))
			{
				button.Click();
				return null;
			}
		}
		foreach (OtherItem item in Components<OtherItem>())
		{
			if (item.methodName == message)
			{
				item.SendMessage("OnClick");
				return null;
			}
		}
		return "no button " + message + (parameter == null ? string.Empty : " " + parameter);
	}

	static GameObject fingerCell;

	/// <summary>A finger down on a board cell, moved onto a cell, or lifted.</summary>
	static string Finger(string message, string[] p)
	{
		if (p != null)
		{
			Vector2 index = new Vector2(float.Parse(p[1]), float.Parse(p[2]));
			Grid cell = Components<Grid>().FirstOrDefault(g => g.gridIndex == index);
			if (cell == null) return "no cell " + p[1] + " " + p[2];
			if (message == "OnMouseDown") fingerCell = cell.gameObject;
			Engine.MouseDown = true;
			cell.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			return null;
		}
		Engine.MouseDown = false;
		if (fingerCell) fingerCell.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		fingerCell = null;
		return null;
	}

	public static IEnumerable<T> Components<T>() where T : Component
	{
		return Engine.AllObjects.Where(Shown).SelectMany(o => o.GetComponents<T>()).ToList();
	}

	public static GameObject Find(string name)
	{
		return Engine.AllObjects.FirstOrDefault(o => o.name == name && Shown(o));
	}

	/// <summary>Active, with every parent active.</summary>
	static bool Shown(GameObject o)
	{
		for (Transform t = o.transform; t != null; t = t.parent)
			if (!t.gameObject.active) return false;
		return true;
	}

	static bool OnScreen(GameObject o)
	{
		Vector3 p = o.transform.position;
		return p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height;
	}

	public static string Look(string name)
	{
		GameObject o = Engine.AllObjects.FirstOrDefault(g => g.name == name);
		if (o == null) return "no object " + name;
		Transform t = o.transform;
		string what = Describe(o) ?? string.Empty;
		return string.Format("{0}: position {1} scale {2} rotation {3} {4} active {5}", name, t.position, t.localScale, t.localEulerAngles, what, Shown(o));
	}

	static string Describe(GameObject o)
	{
		tk2dTextMesh text = o.GetComponent<tk2dTextMesh>();
		if (text != null) return "\"" + text.committedText.Replace("\n", "\\n") + "\"" + Tint(text.color);
		tk2dSprite sprite = o.GetComponent<tk2dSprite>();
		if (sprite != null) return sprite.spriteName + Tint(sprite.color);
		Renderer renderer = o.GetComponent<Renderer>();
		if (renderer != null) return "texture offset " + renderer.material.GetTextureOffset("_MainTex");
		Camera camera = o.GetComponent<Camera>();
		if (camera != null) return "camera " + camera.rect.x + "," + camera.rect.y + "," + camera.rect.width + "," + camera.rect.height + " size " + camera.orthographicSize;
		return null;
	}

	static string Tint(Color c)
	{
		return c == Color.white ? string.Empty : " " + c;
	}

	/// <summary>The printed screen: its name, what shows, the board, what OnGUI drew and the stand-ins' lines.</summary>
	public static string Show()
	{
		List<string> lines = new List<string>();
		lines.Add("== " + Application.loadedLevelName + " ==");
		foreach (GameObject o in Engine.AllObjects.ToList())
		{
			// The board's cells and rails are printed as the grid below.
			if (!Shown(o) || !OnScreen(o) || o.transform.parent != null && o.transform.parent.GetComponent<StageController>() != null) continue;
			string what = Describe(o);
			if (what != null && !(o.GetComponent<tk2dTextMesh>() != null && o.GetComponent<tk2dTextMesh>().committedText == string.Empty)) lines.Add("  " + o.name + ": " + what);
		}
		string board = Board();
		if (board != null) lines.Add(board);
		foreach (string gui in Engine.GuiDrawn) lines.Add("  gui " + gui);
		foreach (string printed in Engine.Printed) lines.Add("  | " + printed);
		Engine.Printed.Clear();
		return string.Join("\n", lines);
	}

	/// <summary>The board: each cell's endpoint (S) or rail piece with its colour number, "." when empty.</summary>
	public static string Board()
	{
		StageController stage = Components<StageController>().FirstOrDefault();
		if (stage == null) return null;
		GameObject[,] pipes = Field<GameObject[,]>(stage, "pipeObjects");
		if (pipes == null) return null;
		List<string> rows = new List<string>();
		for (int y = 0; y < pipes.GetLength(1); y++)
		{
			string row = "  ";
			for (int x = 0; x < pipes.GetLength(0); x++)
			{
				GameObject pipe = pipes[x, y];
				tk2dSprite sprite = pipe ? pipe.GetComponent<tk2dSprite>() : null;
				row += (sprite == null ? "." : Piece(sprite.spriteName)).PadRight(5);
			}
			rows.Add(row.TrimEnd());
		}
		return string.Join("\n", rows);
	}

	/// <summary>"rail-start-north-2" prints as S^2, "rail-horizontal-3" as -3, "rail-south-east-1" as SE1, a rail's tip "rail-south-1" as s1 (not S1, an endpoint).</summary>
	static string Piece(string sprite)
	{
		string[] parts = sprite.Split('-');
		string colour = parts[parts.Length - 1];
		string shape = string.Join("-", parts.Skip(1).Take(parts.Length - 2));
		switch (shape)
		{
			case "start": return "S" + colour;
			case "start-north": return "S^" + colour;
			case "start-east": return "S>" + colour;
			case "start-south": return "Sv" + colour;
			case "start-west": return "S<" + colour;
			case "horizontal": return "-" + colour;
			case "vertical": return "|" + colour;
			default: return (shape.Contains('-') ? string.Concat(shape.Split('-').Select(s => char.ToUpper(s[0]))) : shape.Substring(0, 1)) + colour;
		}
	}

	public static T Field<T>(object target, string name)
	{
		var field = target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		return field == null ? default(T) : (T)field.GetValue(target);
	}
}
