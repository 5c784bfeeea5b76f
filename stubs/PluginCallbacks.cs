// Stand-in helper shared by the store, Tapjoy and social plug-in stand-ins: delivers their callbacks on a later frame, as the real plug-ins' native callbacks arrive.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Post(action) runs the callback on the next frame, as a coroutine of a hidden pump object (made on demand,
/// kept across screens, made again after an engine reset). A callback that throws is logged, as a coroutine's exception is.
/// </summary>
public class PluginCallbacks : MonoBehaviour
{
	static PluginCallbacks pump;

	public static void Post(Action action)
	{
		if (pump == null)
		{
			GameObject go = new GameObject("PluginCallbacks");
			pump = go.AddComponent<PluginCallbacks>();
			DontDestroyOnLoad(go);
		}
		pump.StartCoroutine(Later(action));
	}

	static IEnumerator Later(Action action)
	{
		yield return null;
		action();
	}
}
