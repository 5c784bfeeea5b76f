// Stand-in helper shared by the store, Tapjoy and social plug-in stand-ins: delivers their callbacks on a later frame, as the real plug-ins' native callbacks arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Post(action) queues a callback; a hidden pump object (made on demand, kept across screens) runs it in
/// the Update of a frame after the one that posted it. A callback that throws is logged and the rest run.
/// </summary>
public class PluginCallbacks : MonoBehaviour
{
	struct Pending { public int frame; public Action action; }

	static readonly List<Pending> queue = new List<Pending>();
	static PluginCallbacks pump;

	public static void Post(Action action)
	{
		if (pump == null)
		{
			queue.Clear(); // a pump destroyed by an engine reset leaves only stale callbacks
			GameObject go = new GameObject("PluginCallbacks");
			pump = go.AddComponent<PluginCallbacks>();
			DontDestroyOnLoad(go);
		}
		queue.Add(new Pending { frame = Engine.FrameCount, action = action });
	}

	void Update()
	{
		if (this != pump) return;
		int now = Engine.FrameCount;
		List<Pending> due = queue.FindAll(p => p.frame < now);
		queue.RemoveAll(p => p.frame < now);
		foreach (Pending p in due)
		{
			try { p.action(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
