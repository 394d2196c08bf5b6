// Stands in for iTween (third-party tween script), written from the calls in src/: each tween is an iTween component on
// the tweened GameObject that advances by Time.deltaTime in Update after "delay", eases by name ("easetype", default
// easeOutExpo, unknown names linear), repeats by "looptype" (none/loop/pingPong) and sends "onstart"/"onupdate"/
// "oncomplete" (+"...params", to "...target" or the tweened object) by SendMessage. ValueTo sends the value on update.
// Hash keys are case-insensitive. A tween that starts stops the running ones of the same kind on that object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour {
	string type, method;
	Hashtable args;
	float delay, time, waited, t;
	bool running, stopped, reverse;
	int loop;   // 0 none, 1 loop, 2 pingPong
	Func<float, float> ease;
	Vector3 from3, to3;
	object fromV, toV;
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
		string lt = (tw.args["looptype"] as string ?? "none").ToLowerInvariant();
		tw.loop = lt == "loop" ? 1 : lt == "pingpong" ? 2 : 0;
		if (method == "from") {   // ScaleFrom: show the "from" scale at once, then tween back to the current one
			tw.to3 = go.transform.localScale;
			go.transform.localScale = tw.Vec("scale", tw.to3, false);
		}
	}

	float F(string key, float def) { return args[key] == null ? def : Convert.ToSingle(args[key]); }

	// Vector from a Vector3/Transform under key, else baseV with x/y/z overridden (or added when rel).
	Vector3 Vec(string key, Vector3 baseV, bool rel) {
		object o = args[key];
		if (o is Vector3 v) return rel ? baseV + v : v;
		if (o is Transform tr) return key == "position" ? tr.position : key == "scale" ? tr.localScale : tr.eulerAngles;
		float x = F("x", rel ? 0 : baseV.x), y = F("y", rel ? 0 : baseV.y), z = F("z", rel ? 0 : baseV.z);
		return rel ? baseV + new Vector3(x, y, z) : new Vector3(x, y, z);
	}

	bool Local { get { return args["islocal"] is bool b && b; } }

	Vector3 Current {
		get {
			Transform tr = transform;
			if (type == "scale" || (type == "shake" && method == "scale")) return tr.localScale;
			if (type == "rotate") return Local ? tr.localEulerAngles : tr.eulerAngles;
			return Local ? tr.localPosition : tr.position;
		}
		set {
			Transform tr = transform;
			if (type == "scale" || (type == "shake" && method == "scale")) tr.localScale = value;
			else if (type == "rotate") { if (Local) tr.localEulerAngles = value; else tr.eulerAngles = value; }
			else if (Local) tr.localPosition = value; else tr.position = value;
		}
	}

	void Begin() {
		running = true;
		foreach (var o in GetComponents<iTween>())
			if (o != this && o.running && !o.stopped && o.type == type && o.method == method && type != "value") o.Kill();
		switch (type) {
			case "move": from3 = Current; to3 = Vec(method == "by" ? "amount" : "position", from3, method == "by"); break;
			case "scale": from3 = Current; if (method != "from") to3 = Vec("scale", from3, false); break;
			case "rotate": from3 = Current; to3 = Vec("rotation", from3, false); break;
			case "shake": from3 = Current; to3 = args["amount"] is Vector3 a ? a : new Vector3(F("x", 0), F("y", 0), F("z", 0)); break;
			case "value": fromV = Num(args["from"]); toV = Num(args["to"]); break;
			case "color":
				float alpha = F("alpha", F("amount", 0));
				bool kids = !(args["includechildren"] is bool b) || b;
				faders = new List<Action<float>>();
				foreach (var g in kids ? GetComponentsInChildren<Graphic>(true) : GetComponents<Graphic>()) {
					var gr = g; float a0 = gr.color.a;
					faders.Add(p => { Color c = gr.color; c.a = a0 + (alpha - a0) * p; gr.color = c; });
				}
				foreach (var r in kids ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>()) {
					var rr = r;
					if (!(rr is SpriteRenderer) && rr.material == null) continue;
					float a0 = rr is SpriteRenderer s0 ? s0.color.a : rr.material.color.a;
					faders.Add(p => {
						if (rr is SpriteRenderer s) { Color c = s.color; c.a = a0 + (alpha - a0) * p; s.color = c; }
						else { Color c = rr.material.color; c.a = a0 + (alpha - a0) * p; rr.material.color = c; }
					});
				}
				break;
		}
		Send("onstart", args["onstartparams"]);
	}

	static object Num(object o) { return o is Vector2 || o is Vector3 || o is Color ? o : (object)Convert.ToSingle(o ?? 0f); }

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
		Send("onupdate", type == "value" ? val : args["onupdateparams"]);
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
			case "value":
				if (fromV is float f0) return f0 + ((float)toV - f0) * e;
				if (fromV is Vector2 v0) return v0 + ((Vector2)toV - v0) * e;
				if (fromV is Vector3 w0) return w0 + ((Vector3)toV - w0) * e;
				Color c0 = (Color)fromV, c1 = (Color)toV;
				return new Color(c0.r + (c1.r - c0.r) * e, c0.g + (c1.g - c0.g) * e, c0.b + (c1.b - c0.b) * e, c0.a + (c1.a - c0.a) * e);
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

	// Easing by name: linear, spring, ease{In,Out,InOut}{Quad,Cubic,Quart,Quint,Sine,Expo,Circ,Back,Bounce,Elastic}.
	static Func<float, float> Ease(string name) {
		string n = (name ?? "easeOutExpo").ToLowerInvariant();
		if (n == "spring") return x => (Mathf.Sin(x * Mathf.PI * (0.2f + 2.5f * x * x * x)) * Mathf.Pow(1f - x, 2.2f) + x) * (1f + 1.2f * (1f - x));
		if (!n.StartsWith("ease")) return x => x;
		n = n.Substring(4);
		int mode = n.StartsWith("inout") ? 2 : n.StartsWith("in") ? 0 : n.StartsWith("out") ? 1 : -1;
		if (mode < 0) return x => x;
		Func<float, float> fin;
		switch (n.Substring(mode == 2 ? 5 : mode == 0 ? 2 : 3)) {
			case "quad": fin = x => x * x; break;
			case "cubic": fin = x => x * x * x; break;
			case "quart": fin = x => x * x * x * x; break;
			case "quint": fin = x => x * x * x * x * x; break;
			case "sine": fin = x => 1 - Mathf.Cos(x * Mathf.PI / 2); break;
			case "expo": fin = x => x <= 0 ? 0 : Mathf.Pow(2, 10 * (x - 1)); break;
			case "circ": fin = x => 1 - Mathf.Sqrt(1 - x * x); break;
			case "back": fin = x => x * x * (2.70158f * x - 1.70158f); break;
			case "bounce": fin = x => 1 - BounceOut(1 - x); break;
			case "elastic": fin = x => x <= 0 || x >= 1 ? x : -Mathf.Pow(2, 10 * (x - 1)) * Mathf.Sin((x - 1.075f) * 2 * Mathf.PI / 0.3f); break;
			default: return x => x;
		}
		if (mode == 0) return fin;
		if (mode == 1) return x => 1 - fin(1 - x);
		return x => x < 0.5f ? fin(2 * x) / 2 : 1 - fin(2 - 2 * x) / 2;
	}

	static float BounceOut(float x) {
		if (x < 1 / 2.75f) return 7.5625f * x * x;
		if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
		if (x < 2.5 / 2.75) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
		x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
	}
}
