// Test helper: boots the game in-process with the host's own builders, on a fresh save, and steps frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
	/// <summary>The repository's Assets/Resources, found above the test binaries.</summary>
	public static readonly string Resources = FindResources();

	static string FindResources()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string path = Path.Combine(d.FullName, "Assets", "Resources");
			if (File.Exists(Path.Combine(path, "English.txt"))) return path;
		}
		throw new DirectoryNotFoundException("Assets/Resources");
	}

	/// <summary>Clears the engine and the stand-ins, points the save at a new folder and boots to the main menu (or another screen).</summary>
	public static void Boot(string screen = null, string dataFolder = null)
	{
		Engine.Reset();
		// A Game screen left by an earlier test stays subscribed to onConnectionChange (its OnDisable never drops it).
		foreach (FieldInfo f in typeof(EventsManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		Engine.Quiet = true;
		Engine.Paced = false;
		Engine.ResourcesFolder = Resources;
		AudioController.Reset();
		GoogleIAB.TestReset();
		IAPSamsung.TestReset();
		TapjoyPlugin.TestSetPoints(0);
		Prime31.FacebookCombo.Reset();
		Prime31.TwitterCombo.Reset();
		Environment.SetEnvironmentVariable("RAILS_DATA", dataFolder ?? NewFolder());
		Program.Boot(screen);
		Frames();
	}

	public static string NewFolder()
	{
		string path = Path.Combine(Path.GetTempPath(), "rails-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	/// <summary>Runs about a second of frames (or the given count).</summary>
	public static void Frames(int count = 30)
	{
		for (int i = 0; i < count; i++) Engine.Frame();
	}

	/// <summary>A host command, then a second of frames; returns the printed screen.</summary>
	public static string Do(string command)
	{
		string reply = Program.Command(command);
		Assert.Null(reply);
		Frames();
		return Program.Show();
	}

	/// <summary>Taps away the splash, then waits for the buttons to wake.</summary>
	public static void PastSplash()
	{
		Do("press OnSplashTap");
	}

	public static GameObject Find(string name)
	{
		return Program.Find(name);
	}

	public static string TextOf(string name)
	{
		return Find(name).GetComponent<tk2dTextMesh>().committedText;
	}

	/// <summary>A language text as the scripts show it: placeholders filled, "\n" made a line break.</summary>
	public static string Text(string key, string xxx = null, string yyy = null)
	{
		string text = Localization.instance.Get(key).Replace("\\n", "\n");
		if (xxx != null) text = text.Replace("[xxx]", xxx);
		return yyy == null ? text : text.Replace("[yyy]", yyy);
	}

	public static string SpriteOf(string name) => Find(name).GetComponent<tk2dSprite>().spriteName;

	/// <summary>The stars shown on a picker's stage button.</summary>
	public static int Stars(string stage)
	{
		Transform button = Find(stage).transform;
		return new[] { "star1", "star2", "star3" }.Count(s => button.FindChild(s).gameObject.active);
	}

	public static T Manager<T>() where T : MonoBehaviour
	{
		return SingletonMonoBehaviour<T>.Instance;
	}
}
