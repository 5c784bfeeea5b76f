// Stand-in for the iTween tweening plug-in: a small working tween component (move, move by, scale from, punch scale, value) with linear easing.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds one iTween component to the target. It waits "delay", then runs "time" seconds
/// (scaled time, or real time with "ignoretimescale"), calls "onupdate" each frame (a value tween
/// passes its float) on the target, and at the end sends "oncomplete" to
/// "oncompletetarget" or the target. "looptype" pingPong repeats forever. A new tween of the
/// same kind (move, scale or value) on the same object replaces the running one.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutCubic, easeInExpo, easeOutExpo, easeOutBounce, easeOutElastic }
	public enum LoopType { none, pingPong }

	public string kind;      // "move", "moveby", "scalefrom", "punchscale", "value"
	Hashtable args;
	float delay, time, elapsed;
	bool ignoreTimeScale, islocal, started, reverse, done;
	LoopType loopType;
	Vector3 from, to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scalefrom"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punchscale"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

	static string Group(string kind) { return kind.StartsWith("move") ? "move" : kind == "value" ? "value" : "scale"; }

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		if (target == null) return;
		foreach (iTween old in target.GetComponents<iTween>())
			if (!old.done && Group(old.kind) == Group(kind)) old.Kill();
		iTween tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.args = args ?? new Hashtable();
		tw.time = tw.Float("time", 1f);
		tw.delay = tw.Float("delay", 0f);
		tw.islocal = tw.args["islocal"] is bool b && b;
		tw.ignoreTimeScale = tw.args["ignoretimescale"] is bool g && g;
		tw.loopType = tw.args["looptype"] is LoopType lt ? lt : LoopType.none;
		if (kind == "scalefrom" && tw.delay <= 0f) { tw.Begin(); tw.Apply(0f); }
	}

	float Float(string key, float fallback)
	{
		return args[key] != null ? Convert.ToSingle(args[key]) : fallback;
	}

	Vector3 Replace(Vector3 v)
	{
		return new Vector3(Float("x", v.x), Float("y", v.y), Float("z", v.z));
	}

	void Kill()
	{
		done = true;
		if (started && kind == "punchscale") transform.localScale = from;
		Destroy(this);
	}

	void Begin()
	{
		started = true;
		switch (kind)
		{
			case "move":
				from = islocal ? transform.localPosition : transform.position;
				to = Replace(from);
				break;
			case "moveby":
				from = transform.localPosition;
				to = new Vector3(from.x + Float("x", 0f), from.y + Float("y", 0f), from.z + Float("z", 0f));
				break;
			case "scalefrom":
				to = transform.localScale;
				from = Replace(to);
				break;
			case "punchscale":
				from = transform.localScale;
				to = new Vector3(Float("x", 0f), Float("y", 0f), Float("z", 0f));
				break;
			default:
				from = new Vector3(Float("from", 0f), 0f, 0f);
				to = new Vector3(Float("to", 0f), 0f, 0f);
				break;
		}
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	void Apply(float t)
	{
		switch (kind)
		{
			case "move":
				if (islocal) transform.localPosition = Lerp(from, to, t); else transform.position = Lerp(from, to, t);
				break;
			case "moveby":
			case "scalefrom":
				if (kind == "moveby") transform.localPosition = Lerp(from, to, t); else transform.localScale = Lerp(from, to, t);
				break;
			case "punchscale":
				float k = (float)(Math.Sin(t * Math.PI * 4) * (1 - t));
				transform.localScale = new Vector3(from.x + to.x * k, from.y + to.y * k, from.z + to.z * k);
				break;
		}
		string onupdate = args["onupdate"] as string;
		if (string.IsNullOrEmpty(onupdate)) return;
		if (kind == "value") gameObject.SendMessage(onupdate, from.x + (to.x - from.x) * t, SendMessageOptions.DontRequireReceiver);
		else gameObject.SendMessage(onupdate, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (done) return;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0f) { delay -= dt; return; }
		if (!started) Begin();
		elapsed += dt;
		float t = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
		Apply(reverse ? 1f - t : t);
		if (t < 1f) return;
		if (loopType != LoopType.none)
		{
			elapsed = 0f;
			if (loopType == LoopType.pingPong) reverse = !reverse;
			return;
		}
		done = true;
		Destroy(this);
		string oncomplete = args["oncomplete"] as string;
		if (string.IsNullOrEmpty(oncomplete)) return;
		GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
		receiver.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
	}
}
