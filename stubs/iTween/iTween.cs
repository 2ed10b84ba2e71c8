// Stands in for iTween, the tween library: a tween (move, rotate, scale, value) is a component on
// its target that reaches the end state over the time asked (linearly, after the delay), sends
// "onupdate" with each value of a ValueTo, then "oncomplete" by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType { linear }

	private enum Kind { Move, Rotate, Scale, Value }

	private Kind kind;
	private Hashtable args;
	private bool isLocal;
	private float time = 1f, delay, elapsed;
	private bool started;
	private Vector3[] points;
	private float fromValue, toValue;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[((string)args[i]).ToLower()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { launch(target, Kind.Move, args); }
	public static void RotateTo(GameObject target, Hashtable args) { launch(target, Kind.Rotate, args); }
	public static void RotateBy(GameObject target, Hashtable args) { launch(target, Kind.Rotate, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { launch(target, Kind.Scale, args); }
	public static void ValueTo(GameObject target, Hashtable args) { launch(target, Kind.Value, args); }

	/// <summary>Ends every tween of the target where it stands, with no callback.</summary>
	public static void Stop(GameObject target) {
		foreach (iTween t in target.GetComponentsInChildren<iTween>(true)) {
			if (t.gameObject == target)
				Destroy(t);
		}
	}

	private static void launch(GameObject target, Kind kind, Hashtable args) {
		// A new tween of a kind replaces the running one, as in the library.
		foreach (iTween old in target.GetComponentsInChildren<iTween>(true)) {
			if (old.gameObject == target && old.kind == kind)
				Destroy(old);
		}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		if (args.ContainsKey("time"))
			t.time = Convert.ToSingle(args["time"]);
		if (args.ContainsKey("delay"))
			t.delay = Convert.ToSingle(args["delay"]);
		if (kind == Kind.Value) {
			t.fromValue = Convert.ToSingle(args["from"]);
			t.toValue = Convert.ToSingle(args["to"]);
		}
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		if (!started) {
			started = true;
			points = path();
		}
		float k = time <= 0 ? 1f : Mathf.Min(1f, (elapsed - delay) / time);
		apply(k);
		if (k < 1f)
			return;
		Destroy(this);
		if (args.ContainsKey("oncomplete"))
			gameObject.SendMessage((string)args["oncomplete"]);
	}

	/// <summary>The points passed through, from the current state to the end state.</summary>
	private Vector3[] path() {
		if (kind == Kind.Value)
			return null;
		Vector3 from = kind == Kind.Move ? (isLocal ? transform.localPosition : transform.position)
			: kind == Kind.Rotate ? (isLocal ? transform.localEulerAngles : transform.eulerAngles)
			: transform.localScale;
		if (args.ContainsKey("path")) {
			Vector3[] p = (Vector3[])args["path"];
			Vector3[] all = new Vector3[p.Length + 1];
			all[0] = from;
			Array.Copy(p, 0, all, 1, p.Length);
			return all;
		}
		Vector3 to = from;
		string key = kind == Kind.Move ? "position" : kind == Kind.Rotate ? "rotation" : "scale";
		if (args.ContainsKey(key))
			to = (Vector3)args[key];
		// RotateBy counts whole turns on each axis.
		if (kind == Kind.Rotate && !args.ContainsKey(key))
			to = from + new Vector3(turns("x"), turns("y"), turns("z")) * 360f;
		return new Vector3[] { from, to };
	}

	private float turns(string axis) {
		return args.ContainsKey(axis) ? Convert.ToSingle(args[axis]) : 0f;
	}

	private void apply(float k) {
		if (kind == Kind.Value) {
			if (args.ContainsKey("onupdate"))
				gameObject.SendMessage((string)args["onupdate"], fromValue + (toValue - fromValue) * k);
			return;
		}
		float pos = k * (points.Length - 1);
		int i = Mathf.Min((int)pos, points.Length - 2);
		Vector3 v = points[i] + (points[i + 1] - points[i]) * (pos - i);
		if (kind == Kind.Move) {
			if (isLocal) transform.localPosition = v; else transform.position = v;
		} else if (kind == Kind.Rotate) {
			if (isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v;
		} else {
			transform.localScale = v;
		}
	}
}
