// Stand-in for the engine's components: Component, Transform, Behaviour, MonoBehaviour, Renderer, Material and Camera.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public override string name { get => go?.name; set { if (go != null) go.name = value; } }

		public T GetComponent<T>() => go == null ? default : go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go == null ? default : go.GetComponentInChildren<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

		// Engine components copy their own state when an object is instantiated.
		internal virtual void CopyFrom(Component src) { }
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 localPos, localEuler, localScale_ = Vector3.one;
		Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Vector3 position
		{
			// Adds only the parent's position, unlike Unity, which also applies the parent's
			// rotation and scale to the local position.
			get => parent_ == null ? localPos : parent_.position + localPos;
			set => localPos = parent_ == null ? value : value - parent_.position;
		}
		public Vector3 localScale { get => localScale_; set => localScale_ = value; }
		public Vector3 localEulerAngles { get => localEuler; set => localEuler = Wrap(value); }
		public Vector3 eulerAngles
		{
			// Adds the parent and local Euler angles axis by axis and wraps them to 0–360, unlike
			// Unity, which composes the rotations as quaternions.
			get => parent_ == null ? localEuler : Wrap(parent_.eulerAngles + localEuler);
			set => localEuler = Wrap(parent_ == null ? value : value - parent_.eulerAngles);
		}
		public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
		static Vector3 Wrap(Vector3 v) => new Vector3(Mathf.Repeat(v.x, 360f), Mathf.Repeat(v.y, 360f), Mathf.Repeat(v.z, 360f));

		// Setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get => parent_;
			set
			{
				if (ReferenceEquals(value, parent_)) return;
				for (var t = value; t != null; t = t.parent_) if (t == this) return;
				Vector3 pos = position, euler = eulerAngles;
				parent_?.children.Remove(this);
				parent_ = value;
				value?.children.Add(this);
				position = pos; eulerAngles = euler;
				if (go != null) Engine.RefreshTree(go);
			}
		}
		internal void Attach(Transform p) { parent_ = p; p.children.Add(this); }

		public Transform root { get { var t = this; while (t.parent_ != null) t = t.parent_; return t; } }

		// Direct child by name.
		public Transform FindChild(string name) => children.FirstOrDefault(c => !c.destroyed && c.name == name);

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal override void CopyFrom(Component src)
		{
			var t = (Transform)src;
			localPos = t.localPos; localEuler = t.localEuler; localScale_ = t.localScale_;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true, awoken, live, started, deferred;

		public bool enabled
		{
			get => enabled_;
			set { if (enabled_ == value) return; enabled_ = value; Engine.Refresh(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.PickMethod(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("StartCoroutine: " + GetType().Name + " has no method " + methodName);
				return null;
			}
			var e = Engine.Call(this, m, value, value != null) as IEnumerator;
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (var c in Engine.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
		}
		public void StopAllCoroutines() => Engine.StopCoroutines(this);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
		public void CancelInvoke(string methodName) { foreach (var i in Engine.invokes) if (i.owner == this && i.method == methodName) i.cancelled = true; }
	}

	public class Material : Object
	{
		public readonly Dictionary<string, Vector2> TextureOffsets = new Dictionary<string, Vector2>();
		public readonly Dictionary<string, Vector2> TextureScales = new Dictionary<string, Vector2>();

		public Material() { name = "Default-Material"; }
		public Material(Material source)
		{
			name = source.name;
			foreach (var kv in source.TextureOffsets) TextureOffsets[kv.Key] = kv.Value;
			foreach (var kv in source.TextureScales) TextureScales[kv.Key] = kv.Value;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) => TextureOffsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => TextureOffsets.TryGetValue(propertyName, out var v) ? v : Vector2.zero;
		public void SetTextureScale(string propertyName, Vector2 scale) => TextureScales[propertyName] = scale;
	}

	public class Renderer : Component
	{
		Material material_;
		public Material material { get => material_ ??= new Material(); set => material_ = value; }

		internal override void CopyFrom(Component src)
		{
			var r = (Renderer)src;
			material_ = r.material_ == null ? null : new Material(r.material_);
		}
	}

	// Orthographic camera; world units map to pixels through orthographicSize (half the viewed height).
	public class Camera : Behaviour
	{
		/// <summary>
		/// The default is half the screen height, so with a full-height rect Scale is H/(2·H/2) = 1
		/// and one world unit maps to one pixel; Unity's default is 5.
		/// </summary>
		public float orthographicSize = Screen.height / 2f;
		public Rect rect = new Rect(0, 0, 1, 1);

		// The first enabled camera on an active object.
		public static Camera main => Engine.behaviours.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled && c.go.activeInHierarchy);

		float Scale => rect.height * Screen.height / (2f * (orthographicSize == 0 ? 1f : orthographicSize));

		/// <summary>
		/// Ignores the camera's rotation and projection and maps only the offset from the camera
		/// times Scale, unlike Unity, which applies the full view and projection matrices.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(rect.x * Screen.width + rect.width * Screen.width / 2f + (p.x - c.x) * Scale,
				rect.y * Screen.height + rect.height * Screen.height / 2f + (p.y - c.y) * Scale, p.z - c.z);
		}

		internal override void CopyFrom(Component src)
		{
			var k = (Camera)src;
			orthographicSize = k.orthographicSize; rect = k.rect;
		}
	}
}
