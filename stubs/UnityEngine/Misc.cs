// Stand-in for the engine's small services: time, screen, input, application, log, resources, assets, attributes and enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		internal static float levelLoadTime;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			// Real time here is only the sum of frame steps, unlike Unity, where
			// realtimeSinceStartup reads the wall clock.
			realtimeSinceStartup += dt;
			deltaTime = dt * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f; levelLoadTime = 0; time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes can be set and start at fixed defaults in this stub, while in Unity width
		/// and height are read-only and come from the display.
		/// </summary>
		public static int width { get; set; } = 768;
		public static int height { get; set; } = 1024;
	}

	public enum RuntimePlatform { WindowsPlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// This is always false in this stub, while Unity gives true inside the editor.
		/// </summary>
		public static bool isEditor => false;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistentData");

		public static void LoadLevel(string name)
		{
			if (name == null || !Engine.Scenes.ContainsKey(name))
			{
				Debug.LogError("LoadLevel: no screen named '" + name + "'");
				return;
			}
			Engine.pendingLevel = name;
		}

		public static void OpenURL(string url) => Engine.Print("OPEN URL " + url);

		public static void Quit()
		{
			// Quit here only prints and raises a flag, so frames keep running, whereas Unity's
			// Quit ends the player.
			Engine.Print("QUIT");
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { if (!Engine.Quiet) Console.Error.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { if (!Engine.Quiet) Console.Error.WriteLine("[warn] " + message); }
		public static void LogError(object message)
		{
			string s = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine("[error] " + s);
			lock (Engine.Errors) Engine.Errors.Add(s);
		}
		public static void LogException(Exception e) => LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
		static bool mouseNow;

		public static bool GetKeyDown(KeyCode key) => downKeys.Contains(key);
		/// <summary>
		/// Buttons other than 0 always read false in this stub, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseNow;

		internal static void BeginFrame()
		{
			downKeys.Clear();
			downKeys.UnionWith(pendingKeys);
			pendingKeys.Clear();
			mouseNow = Engine.MouseDown;
		}

		internal static void EndFrame()
		{
			downKeys.Clear();
		}

		internal static void Reset()
		{
			pendingKeys.Clear(); downKeys.Clear();
			mouseNow = false;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
		public override string ToString() => text;
	}

	public class Texture : Object
	{
	}

	public class Font : Object
	{
		public Font() { }
	}

	public static class Resources
	{
		// Only text assets exist here: <Engine.ResourcesFolder>/<path>.txt.
		public static Object Load(string path, Type type)
		{
			if (type != null && !type.IsAssignableFrom(typeof(TextAsset))) return null;
			string file = Path.Combine(Engine.ResourcesFolder, path + ".txt");
			if (!File.Exists(file)) return null;
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Handle returned by StartCoroutine; yielding it waits until that coroutine ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
		internal object waitFor;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}
}
