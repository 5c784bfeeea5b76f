// Stand-in for the engine's player loop: the host-facing Engine class that runs frames, messages, coroutines, invokes, destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static bool Building;
		public static bool Quiet;
		public static bool QuitRequested;
		public static bool MouseDown;
		public static List<string> Printed = new List<string>();
		public static List<string> Errors = new List<string>();
		public static List<string> GuiDrawn = new List<string>();
		public static string ResourcesFolder = "Assets/Resources";
		// Run keeps frames in step with the wall clock (so web requests can finish); tests may turn it off.
		public static bool Paced = true;
		public static int FrameCount { get; private set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static string pendingLevel;
		// Game time not yet run as fixed steps.
		static float fixedLeft;
		const float FixedStep = 0.02f;

		internal sealed class InvokeEntry
		{
			public MonoBehaviour owner; public string method; public float due; public bool cancelled;
		}

		public static IEnumerable<GameObject> AllObjects => objects.Where(o => !o.destroyed).ToArray();

		public static void Print(string line)
		{
			if (!Quiet) Console.WriteLine(line);
			Printed.Add(line);
		}

		public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);
		public static void ClickGuiButton(string label) => GUI.clicks.Add(label);
		public static void TypeGuiText(int index, string text) => GUI.typed[index] = text;
		public static void Seed(int seed) => Random.rng = new System.Random(seed);

		// ---- frames ----

		public static void Frame(float dt = 1f / 30f)
		{
			FrameCount++;
			Time.Advance(dt);
			Input.BeginFrame();
			foreach (var b in behaviours.ToArray())
				if (b.live && !b.started && !b.destroyed) { b.started = true; Message(b, "Start"); }
			// Fixed steps of 0.02 s of game time, so a frame runs none, one or several of them.
			float frameDelta = Time.deltaTime;
			Time.deltaTime = FixedStep;
			// Fixed steps are not capped per frame in this stub, so a long frame runs every 0.02 s
			// step it covers, whereas Unity limits the game time one frame may hand to fixed
			// updates through Time.maximumDeltaTime.
			for (fixedLeft += frameDelta; fixedLeft >= FixedStep; fixedLeft -= FixedStep) Pass("FixedUpdate");
			Time.deltaTime = frameDelta;
			Pass("Update");
			StepCoroutines();
			RunInvokes();
			Pass("LateUpdate");
			GUI.BeginPass();
			// OnGUI runs once per frame in this stub, while Unity calls it at least twice per
			// frame, once for layout and once for repaint, and again for input events.
			Pass("OnGUI");
			GUI.EndPass();
			ProcessDestroys();
			if (pendingLevel != null) LoadNow();
			Input.EndFrame();
		}

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			int n = Math.Max(1, (int)Math.Round(seconds / dt));
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < n; i++)
			{
				if (Paced)
				{
					int wait = (int)(i * dt * 1000 - clock.ElapsedMilliseconds);
					if (wait > 0) Thread.Sleep(wait);
				}
				Frame(dt);
			}
		}

		static void Pass(string message)
		{
			foreach (var b in behaviours.ToArray())
				if (b.live && b.started && !b.destroyed) Message(b, message);
		}

		// ---- level loading ----

		static void LoadNow()
		{
			string level = pendingLevel;
			pendingLevel = null;
			var kept = objects.Where(o => !o.destroyed && o.kept && o.transform.parent == null).ToArray();
			foreach (var k in kept) { k.suspended = true; RefreshTree(k); }
			foreach (var o in objects.ToArray())
				if (!o.destroyed && o.transform.parent == null && !o.kept) DestroyNow(o);
			ProcessDestroys();
			Building = true;
			try { Scenes[level](); }
			catch (Exception e) { Debug.LogException(e); }
			Application.loadedLevelName = level;
			Time.levelLoadTime = Time.time;
			AwakeBuilt();
			foreach (var k in kept) { k.suspended = false; RefreshTree(k); }
			ProcessDestroys();
		}

		public static void AwakeBuilt()
		{
			Building = false;
			var list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (var b in list) b.deferred = false;
			foreach (var b in list)
				if (!b.destroyed && !b.awoken && b.go.activeInHierarchy) { b.awoken = true; Message(b, "Awake"); }
			foreach (var b in list) Refresh(b);
		}

		public static void Reset()
		{
			// Live scripts get OnDisable first, so they stop listening to static events (as when a screen unloads).
			foreach (var b in behaviours.ToArray())
				if (b.live && !b.destroyed) { b.live = false; Message(b, "OnDisable"); }
			foreach (var o in objects)
			{
				o.destroyed = true;
				foreach (var c in o.components) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); pendingAwake.Clear(); pendingDestroy.Clear();
			coroutines.Clear(); invokes.Clear();
			pendingLevel = null;
			Building = false; QuitRequested = false; MouseDown = false;
			Printed.Clear(); Errors.Clear(); GuiDrawn.Clear();
			GUI.clicks.Clear(); GUI.typed.Clear();
			FrameCount = 0;
			fixedLeft = 0;
			Time.Reset();
			Input.Reset();
			Application.loadedLevelName = "";
			Application.platform = RuntimePlatform.WindowsPlayer;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		// ---- lifecycle ----

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.children.ToArray()) Walk(c); }
			Walk(root.transform);
			return list;
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (var g in Tree(root))
				foreach (var c in g.components.ToArray())
					if (c is Behaviour b) Refresh(b);
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's activity and its enabled flag.
		internal static void Refresh(Behaviour b)
		{
			if (b.deferred || b.destroyed || b.go == null) return;
			if (!b.awoken && b.go.activeInHierarchy) { b.awoken = true; Message(b, "Awake"); }
			bool live = b.awoken && b.enabled_ && !b.destroyed && b.go.activeInHierarchy;
			if (live && !b.live) { b.live = true; Message(b, "OnEnable"); }
			else if (!live && b.live) { b.live = false; Message(b, "OnDisable"); }
			if (!b.go.activeIgnoringSuspension && b is MonoBehaviour mb) StopCoroutines(mb);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " cannot be added to an object");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.type) == null) AddComponent(go, rc.type);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			c.go = go;
			go.components.Add(c);
			SerializedDefaults(c);
			if (c is Behaviour b) Register(b);
			return c;
		}

		static void Register(Behaviour b)
		{
			behaviours.Add(b);
			if (Building) { b.deferred = true; pendingAwake.Add(b); }
			else Refresh(b);
		}

		static bool IsEngineBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
			|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(Renderer) || t == typeof(Camera);

		static IEnumerable<FieldInfo> ScriptFields(Type type)
		{
			for (var t = type; !IsEngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
		}

		// As in a saved scene, a script's serialized fields are never null: strings "", arrays empty, plain serializable classes made.
		static void SerializedDefaults(Component c)
		{
			foreach (var f in ScriptFields(c.GetType()))
			{
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null
					&& (t == typeof(GUIStyle) || t == typeof(RectOffset) || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))))
					v = Activator.CreateInstance(t);
				if (v != null) f.SetValue(c, v);
			}
		}

		// ---- instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) { Debug.LogError("Instantiate: nothing to copy"); return null; }
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.ShallowCopy();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			var made = new List<Behaviour>();
			GameObject CloneTree(GameObject s, Transform parent)
			{
				var g = new GameObject(s.name) { tag = s.tag };
				g.activeSelf_ = s.activeSelf_;
				map[s] = g;
				map[s.transform] = g.transform;
				g.transform.CopyFrom(s.transform);
				if (parent != null) g.transform.Attach(parent);
				foreach (var c in s.components)
				{
					if (c is Transform || c.destroyed) continue;
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.go = g;
					g.components.Add(n);
					map[c] = n;
					pairs.Add((c, n));
					if (c is Behaviour cb) { ((Behaviour)n).enabled_ = cb.enabled_; made.Add((Behaviour)n); }
				}
				foreach (var child in s.transform.children.ToArray()) if (!child.destroyed) CloneTree(child.gameObject, g.transform);
				return g;
			}
			var root = CloneTree(src, null);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			root.transform.localEulerAngles = src.transform.eulerAngles;
			foreach (var (from, to) in pairs)
			{
				to.CopyFrom(from);
				// This stub copies every instance field the script types declare to the clone,
				// private and non-serialized ones too, but not delegates, while Unity's
				// Instantiate copies only serialized fields; references into the copied tree point
				// at their copies in both.
				foreach (var f in ScriptFields(from.GetType()))
				{
					try { f.SetValue(to, Remap(f.GetValue(from), map)); }
					catch (Exception) { }
				}
			}
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (var b in made) Register(b);
			return original is Component ? map[original] : root;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				Type et = a.GetType().GetElementType();
				if (a.Rank == 1 && (typeof(Object).IsAssignableFrom(et) || et == typeof(object)))
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return v;
		}

		// ---- destroy ----

		internal static void Destroy(Object obj)
		{
			if (obj == null) return;
			if (obj is Transform) { Debug.LogError("Destroy: a transform is removed only with its object"); return; }
			if (obj is GameObject g) { if (g.pendingDestroy) return; g.pendingDestroy = true; }
			if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.destroyed) return;
				var tree = Tree(go).ToArray();
				foreach (var g in tree)
					foreach (var c in g.components.ToArray())
						if (c is Behaviour b && b.live && !b.destroyed) { b.live = false; Message(b, "OnDisable"); }
				foreach (var g in tree)
					foreach (var c in g.components.ToArray())
						if (c is Behaviour b && b.awoken && !b.destroyed) Message(b, "OnDestroy");
				foreach (var g in tree)
				{
					foreach (var c in g.components.ToArray()) Kill(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Component comp && !(obj is Transform))
			{
				if (comp.destroyed) return;
				if (comp is Behaviour b)
				{
					if (b.live) { b.live = false; Message(b, "OnDisable"); }
					if (b.awoken && !b.destroyed) Message(b, "OnDestroy");
				}
				Kill(comp);
				comp.go?.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is Behaviour b)
			{
				b.live = false;
				behaviours.Remove(b);
				pendingAwake.Remove(b);
			}
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				foreach (var i in invokes) if (i.owner == mb) i.cancelled = true;
			}
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		// [0] = the most derived method of that name with no parameter, [1] = with one parameter.
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out var found)) return found;
			found = new MethodInfo[2];
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n <= 1 && found[n] == null) found[n] = m;
				}
			methodCache[(type, name)] = found;
			return found;
		}

		internal static MethodInfo PickMethod(Type type, string name, bool hasArg)
		{
			var m = Methods(type, name);
			return hasArg ? m[1] ?? m[0] : m[0] ?? m[1];
		}

		static object Convert(object arg, Type to)
		{
			if (arg == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
			if (to.IsInstanceOfType(arg)) return arg;
			try
			{
				if (to.IsEnum) return arg is string s ? Enum.Parse(to, s) : Enum.ToObject(to, arg);
				return System.Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception) { return arg; }
		}

		// Calls a script method; an exception is logged and the frame goes on.
		internal static object Call(Component target, MethodInfo m, object arg, bool hasArg)
		{
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { hasArg ? Convert(arg, ps[0].ParameterType) : (ps[0].HasDefaultValue ? ps[0].DefaultValue : Convert(null, ps[0].ParameterType)) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static void Message(Behaviour b, string name)
		{
			var m = Methods(b.GetType(), name)[0];
			if (m == null) return;
			if (Call(b, m, null, false) is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e, null);
		}

		internal static void SendMessage(GameObject go, string method, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
		{
			bool received = false;
			var targets = broadcast ? Tree(go) : new[] { go };
			foreach (var g in targets)
			{
				if (!g.activeInHierarchy) continue;
				foreach (var c in g.components.ToArray())
				{
					if (c.destroyed) continue;
					var m = PickMethod(c.GetType(), method, hasArg);
					if (m == null) continue;
					received = true;
					if (Call(c, m, arg, hasArg) is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage: nothing on " + go.name + " answers " + method);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.go == null || owner.destroyed || !owner.go.activeIgnoringSuspension)
			{
				Debug.LogError("StartCoroutine: " + owner.name + " is not active");
				return null;
			}
			var c = new Coroutine { owner = owner, methodName = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in coroutines) if (c.owner == owner) c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			if (FrameCount <= c.lastFrame) return false;
			switch (c.waitFor)
			{
				case WaitForSeconds _: return Time.time >= c.resumeAt;
				case WWW w: return w.isDone;
				case Coroutine other: return other.done;
				default: return true;
			}
		}

		static void Step(Coroutine c)
		{
			c.lastFrame = FrameCount;
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitFor = y;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		static void StepCoroutines()
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeIgnoringSuspension) { c.done = true; continue; }
				if (Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			if (PickMethod(owner.GetType(), method, false) == null)
			{
				Debug.LogError("Invoke: " + owner.GetType().Name + " has no method " + method);
				return;
			}
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.cancelled) continue;
				if (i.owner.destroyed) { i.cancelled = true; continue; }
				if (Time.time < i.due) continue;
				i.cancelled = true;
				Call(i.owner, PickMethod(i.owner.GetType(), i.method, false), null, false);
			}
			invokes.RemoveAll(i => i.cancelled);
		}
	}
}
