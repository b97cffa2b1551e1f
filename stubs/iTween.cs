// Stand-in for iTween (the tweening library): iTween is not on this machine. Only MoveTo, ScaleTo, Stop and FloatUpdate.
using System;
using System.Collections;
using UnityEngine;

// One running tween, a component on the object it moves. Every tween eases out (cubic: fast start,
// gentle stop); "easetype" is read by nobody. Start values are taken on the tween's first Update.
public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale }

	Kind kind;
	string tweenName;
	Vector3 from, to;
	bool isLocal, ignoreTimeScale, started, stopped;
	float duration, elapsed;
	string onComplete;

	// keys: "name", "position" (Vector3), "time", "islocal", "oncomplete" (a message to the target), "ignoretimescale"
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = Add(target, Kind.Move, args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f);
		t.tweenName = args["name"] as string;
		t.to = args.ContainsKey("position") ? (Vector3)args["position"] : target.transform.position;
		t.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		t.onComplete = args["oncomplete"] as string;
		t.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Add(target, Kind.Scale, time).to = scale;
	}

	// stops every tween on the object, where it stands
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Remove();
	}

	// moves current a step of (target - current) * speed * deltaTime towards target
	public static float FloatUpdate(float current, float target, float speed)
	{
		return current + (target - current) * speed * Time.deltaTime;
	}

	// a new tween replaces a running one of the same kind on the object
	static iTween Add(GameObject target, Kind kind, float time)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind) old.Remove();
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.duration = time;
		return t;
	}

	void Remove()
	{
		stopped = true;
		Destroy(this);
	}

	Vector3 Current
	{
		get { return kind == Kind.Scale ? transform.localScale : isLocal ? transform.localPosition : transform.position; }
		set { if (kind == Kind.Scale) transform.localScale = value; else if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	void Update()
	{
		if (stopped) return;
		if (!started) { from = Current; started = true; }
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		float k = 1f - t;
		Current = from + (to - from) * (1f - k * k * k);
		if (t < 1f) return;
		Remove();
		if (!string.IsNullOrEmpty(onComplete)) gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
