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
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => time;
		public static int frameCount => Engine.FrameCount;
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTime = dt * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f; levelLoadTime = 0; time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 768;
		public static int height { get; set; } = 1024;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isLoadingLevel => Engine.pendingLevel != null;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistentData");

		public static void LoadLevel(string name)
		{
			if (name == null || !Engine.Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.pendingLevel = name;
		}

		public static void OpenURL(string url) => Engine.Print("OPEN URL " + url);

		public static void Quit()
		{
			Engine.Print("QUIT");
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static void Log(object message) { if (!Engine.Quiet) Console.Error.WriteLine("[log] " + message); }
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) { if (!Engine.Quiet) Console.Error.WriteLine("[warn] " + message); }
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message)
		{
			string s = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine("[error] " + s);
			lock (Engine.Errors) Engine.Errors.Add(s);
		}
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) => LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
		static bool mouseWas, mouseNow, mouseDownEdge, mouseUpEdge;

		public static bool GetKeyDown(KeyCode key) => downKeys.Contains(key);
		public static bool GetKey(KeyCode key) => downKeys.Contains(key);
		public static bool GetMouseButton(int button) => button == 0 && mouseNow;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDownEdge;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUpEdge;
		public static Vector3 mousePosition => Engine.MousePosition;
		public static int touchCount => 0;
		public static bool anyKeyDown => downKeys.Count > 0 || mouseDownEdge;
		public static bool anyKey => downKeys.Count > 0 || mouseNow;

		internal static void BeginFrame()
		{
			downKeys.Clear();
			downKeys.UnionWith(pendingKeys);
			pendingKeys.Clear();
			mouseNow = Engine.MouseDown;
			mouseDownEdge = mouseNow && !mouseWas;
			mouseUpEdge = !mouseNow && mouseWas;
			mouseWas = mouseNow;
		}

		internal static void EndFrame()
		{
			downKeys.Clear();
			mouseDownEdge = mouseUpEdge = false;
		}

		internal static void Reset()
		{
			pendingKeys.Clear(); downKeys.Clear();
			mouseWas = mouseNow = mouseDownEdge = mouseUpEdge = false;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
		public byte[] bytes { get; internal set; } = new byte[0];
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(TextAsset));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		// Only text assets exist here: <Engine.ResourcesFolder>/<path>.txt (or .bytes).
		public static Object Load(string path, Type type)
		{
			if (type != null && !type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new[] { ".txt", ".bytes", ".json" })
			{
				string file = Path.Combine(Engine.ResourcesFolder, path + ext);
				if (!File.Exists(file)) continue;
				byte[] data = File.ReadAllBytes(file);
				string text = File.ReadAllText(file);
				return new TextAsset { name = Path.GetFileName(path), text = text, bytes = data };
			}
			return null;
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
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
		public static int DetachCurrentThread() => 0;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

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
