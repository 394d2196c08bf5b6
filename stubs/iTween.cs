// Stands in for iTween (third-party tween script), written from the calls in src/: each tween is an iTween component on
// the tweened GameObject that advances by Time.deltaTime in Update after "delay", eases by "easetype" (linear,
// easeInQuart, easeOutSine, easeOutBack, easeOutBounce; easeOutExpo when none is given), repeats by "looptype"
// (none/loop/pingPong) and sends "onstart"/"onupdate"/"oncomplete" (+"oncompleteparams", to "...target" or the tweened
// object) by SendMessage. Targets are given as "x"/"y"/"z" numbers; ValueTo tweens a number "from" -> "to" and sends it
// on update; FadeTo fades the sprites to "alpha". Hash keys are case-insensitive. A tween that starts stops the running
// ones of the same kind on that object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	string type, method;
	Hashtable args;
	float delay, time, waited, t;
	bool running, stopped, reverse;
	int loop;   // 0 none, 1 loop, 2 pingPong
	Func<float, float> ease;
	Vector3 from3, to3;
	float fromF, toF;
	List<Action<float>> faders;
	static readonly System.Random rnd = new System.Random(1);

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject go, Hashtable h) { Launch(go, h, "move", "to"); }
	public static void MoveBy(GameObject go, Hashtable h) { Launch(go, h, "move", "by"); }
	public static void ScaleTo(GameObject go, Hashtable h) { Launch(go, h, "scale", "to"); }
	public static void ScaleFrom(GameObject go, Hashtable h) { Launch(go, h, "scale", "from"); }
	public static void RotateTo(GameObject go, Hashtable h) { Launch(go, h, "rotate", "to"); }
	public static void FadeTo(GameObject go, Hashtable h) { Launch(go, h, "color", "fade"); }
	public static void ValueTo(GameObject go, Hashtable h) { Launch(go, h, "value", "to"); }
	public static void ShakePosition(GameObject go, Hashtable h) { Launch(go, h, "shake", "position"); }
	public static void ShakeScale(GameObject go, Hashtable h) { Launch(go, h, "shake", "scale"); }

	/// <summary>Stops (and removes) every tween on go, or only those of the given type ("value", "move", ...).</summary>
	public static void Stop(GameObject go) { Stop(go, null); }
	public static void Stop(GameObject go, string type) {
		if (go == null) return;
		foreach (var tw in go.GetComponents<iTween>())
			if (type == null || tw.type == type.ToLowerInvariant()) tw.Kill();
	}

	static void Launch(GameObject go, Hashtable h, string type, string method) {
		if (go == null) return;
		var tw = go.AddComponent<iTween>();
		tw.type = type; tw.method = method; tw.args = h ?? new Hashtable();
		tw.delay = tw.F("delay", 0); tw.time = tw.F("time", 1);
		tw.ease = Ease(tw.args["easetype"] as string);
		string lt = tw.args["looptype"] as string;
		tw.loop = lt == "loop" ? 1 : lt == "pingPong" ? 2 : 0;
		if (method == "from") {   // ScaleFrom: show the "from" scale at once, then tween back to the current one
			tw.to3 = go.transform.localScale;
			go.transform.localScale = tw.Vec(tw.to3, false);
		}
	}

	float F(string key, float def) { return args[key] == null ? def : Convert.ToSingle(args[key]); }

	// baseV with the "x"/"y"/"z" given set (added to it when rel).
	Vector3 Vec(Vector3 baseV, bool rel) {
		float x = F("x", rel ? 0 : baseV.x), y = F("y", rel ? 0 : baseV.y), z = F("z", rel ? 0 : baseV.z);
		return rel ? baseV + new Vector3(x, y, z) : new Vector3(x, y, z);
	}

	Vector3 Current {
		get {
			Transform tr = transform;
			if (type == "scale" || (type == "shake" && method == "scale")) return tr.localScale;
			return type == "rotate" ? tr.eulerAngles : tr.position;
		}
		set {
			Transform tr = transform;
			if (type == "scale" || (type == "shake" && method == "scale")) tr.localScale = value;
			else if (type == "rotate") tr.eulerAngles = value;
			else tr.position = value;
		}
	}

	void Begin() {
		running = true;
		foreach (var o in GetComponents<iTween>())
			if (o != this && o.running && !o.stopped && o.type == type && o.method == method && type != "value") o.Kill();
		switch (type) {
			case "move": case "rotate": case "scale": from3 = Current; if (method != "from") to3 = Vec(from3, method == "by"); break;
			case "shake": from3 = Current; to3 = Vec(Vector3.zero, false); break;
			case "value": fromF = F("from", 0); toF = F("to", 0); break;
			case "color":
				float alpha = F("alpha", 0);
				faders = new List<Action<float>>();
				foreach (var s in GetComponentsInChildren<SpriteRenderer>(true)) {
					var sr = s; float a0 = sr.color.a;
					faders.Add(p => { Color c = sr.color; c.a = a0 + (alpha - a0) * p; sr.color = c; });
				}
				break;
		}
		Send("onstart", null);
	}

	void Update() {
		if (stopped) return;
		if (!running) {
			waited += Time.deltaTime;
			if (waited < delay) return;
			Begin();
			if (stopped) return;
		} else t += Time.deltaTime;
		float p = time <= 0 ? 1 : Mathf.Clamp01(t / time);
		object val = Apply(reverse ? 1 - p : p);
		if (stopped) return;
		Send("onupdate", val);
		if (p < 1 || stopped) return;
		if (loop == 0) {
			Kill();
			Send("oncomplete", args["oncompleteparams"]);
		} else {
			t = 0;
			if (loop == 2) reverse = !reverse;
		}
	}

	object Apply(float p) {
		float e = ease(p);
		switch (type) {
			case "shake":
				if (p >= 1) { Current = from3; break; }
				float k = 1 - p;
				Current = from3 + new Vector3(to3.x * R() * k, to3.y * R() * k, to3.z * R() * k);
				break;
			case "color": foreach (var f in faders) f(e); break;
			case "value": return fromF + (toF - fromF) * e;
			default: Current = from3 + (to3 - from3) * e; break;
		}
		return null;
	}

	static float R() { return (float)(rnd.NextDouble() * 2 - 1); }

	void Send(string key, object param) {
		if (!(args[key] is string name)) return;
		GameObject target = args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		if (target == null) return;
		target.SendMessage(name, param);
	}

	void Kill() {
		if (stopped) return;
		stopped = true;
		Destroy(this);
	}

	// Easing by the names src/ passes; easeOutExpo when none is given, linear for any other name.
	static Func<float, float> Ease(string name) {
		switch (name ?? "easeOutExpo") {
			case "easeInQuart": return x => x * x * x * x;
			case "easeOutSine": return Out(x => 1 - Mathf.Cos(x * Mathf.PI / 2));
			case "easeOutExpo": return Out(x => x <= 0 ? 0 : Mathf.Pow(2, 10 * (x - 1)));
			case "easeOutBack": return Out(x => x * x * (2.70158f * x - 1.70158f));
			case "easeOutBounce": return BounceOut;
			default: return x => x;
		}
	}

	// The mirror of an ease-in: fast at the start, slow at the end.
	static Func<float, float> Out(Func<float, float> easeIn) { return x => 1 - easeIn(1 - x); }

	static float BounceOut(float x) {
		if (x < 1 / 2.75f) return 7.5625f * x * x;
		if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
		if (x < 2.5 / 2.75) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
		x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
	}
}
