// Stands in for the Unity engine's player loop: the host's side of the engine (settings, scenes and prefabs built in
// code, the frame step with Unity's call order, input, and the Quit/OpenURL/Log notices).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine {
	public static class EngineHost {
		// ---- settings
		/// <summary>The fixed frame step: Time.deltaTime, and Time.time advances by it each Step.</summary>
		public static float DeltaTime { get; } = 1 / 30f;
		static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string PersistentDataPath { get => persistentDataPath; set { persistentDataPath = value; PlayerPrefs.Unload(); } }
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
		static int seed;
		public static int Seed { set { seed = value; Random.Seed(value); } }
		public static string ResourcesRoot { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static event Action<string> OpenURL;
		public static event Action Quit;
		public static event Action<string> Log;
		internal static void RaiseOpenURL(string url) => OpenURL?.Invoke(url);
		internal static void RaiseQuit() => Quit?.Invoke();
		internal static void RaiseLog(string msg) => Log?.Invoke(msg);

		/// <summary>What the audio device would have played ("play bgm_main", "oneshot se_on"...), the last 200.</summary>
		public static readonly List<string> Sounds = new List<string>();
		internal static void Sound(string s) { Sounds.Add(s); if (Sounds.Count > 200) Sounds.RemoveAt(0); }

		// ---- input for the next Step
		static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
		static readonly HashSet<int> buttonsNext = new HashSet<int>(), buttonsNow = new HashSet<int>();
		public static Vector3 MousePosition { get; set; }
		public static void PressKey(KeyCode k) => keysNext.Add(k);
		public static void MouseButtonDown(int button) => buttonsNext.Add(button);
		internal static bool KeyDown(KeyCode k) => keysNow.Contains(k);
		internal static bool ButtonDown(int b) => buttonsNow.Contains(b);

		// ---- state
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal class Invocation { public MonoBehaviour owner; public string method; public double at; }
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object o, double at)> doomed = new List<(Object, double)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static string pendingScene;
		internal static int templateDepth, deferDepth;
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		internal static double time;
		internal static int frame;

		/// <summary>Destroys every object (templates too, without callbacks) and clears loaded scenes, prefab templates,
		/// pending loads and destroys, coroutines, input, time, PlayerPrefs cache; reseeds Random. Registrations stay.</summary>
		public static void Reset() {
			foreach (var go in objects) { go._destroyed = true; foreach (var c in go.comps) c._destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); templates.Clear(); deferred.Clear();
			keysNext.Clear(); keysNow.Clear(); buttonsNext.Clear(); buttonsNow.Clear(); Sounds.Clear();
			pendingScene = null; templateDepth = deferDepth = 0; time = 0; frame = 0;
			MousePosition = Vector3.zero;
			Random.Seed(seed);
			PlayerPrefs.Unload();
			Resources.cache.Clear();
			Toggle.all.Clear();
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; templates.Remove(path); }

		/// <summary>The template for Resources.Load(path), built once: never active, updated or destroyed by scene loads.</summary>
		internal static GameObject Template(string path) {
			if (templates.TryGetValue(path, out var t) && t) return t;
			if (!prefabs.TryGetValue(path, out var build)) return null;
			templateDepth++;
			try { t = build(); } finally { templateDepth--; }
			if (t == null) return null;
			foreach (var tr in t.GetComponentsInChildren<Transform>(true)) tr.gameObject._template = true;
			return templates[path] = t;
		}

		internal static void QueueScene(string name) => pendingScene = name;

		/// <summary>Destroys the scene's objects (not DontDestroyOnLoad ones), then builds the named scene; Awake/OnEnable
		/// run once it is built.</summary>
		public static void LoadSceneNow(string name) {
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene registered as " + name);
			foreach (var go in SceneRoots.ToList()) if (!go._keep) DestroyNow(go);
			deferDepth++;
			try { build(); } finally { EndDefer(); }
		}

		public static IEnumerable<GameObject> SceneRoots => objects.Where(o => !o._destroyed && !o._template && o.transform._parent == null).ToList();

		// ---- the frame
		public static void Step() {
			frame++;
			keysNow.Clear(); keysNow.UnionWith(keysNext); keysNext.Clear();
			buttonsNow.Clear(); buttonsNow.UnionWith(buttonsNext); buttonsNext.Clear();
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadSceneNow(s); }
			foreach (var b in behaviours.ToArray())
				if (!b._started && Live(b)) { b._started = true; if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e); }
			foreach (var b in behaviours.ToArray()) if (b._started && Live(b)) Call(b, "Update");
			foreach (var co in coroutines.ToArray()) {
				if (co.done || co.frameRan == frame || time + 1e-6 < co.resumeAt) continue;
				if (!co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var inv in invokes.Where(i => time + 1e-6 >= i.at).ToList()) {
				invokes.Remove(inv);
				if (inv.owner) Guard(() => FindMethod(inv.owner.GetType(), inv.method, false).Invoke(inv.owner, null));
			}
			foreach (var b in behaviours.ToArray()) if (b._started && Live(b)) Call(b, "LateUpdate");
			foreach (var d in doomed.Where(d => time + 1e-6 >= d.at).ToList()) { doomed.Remove(d); DestroyNow(d.o); }
			behaviours.RemoveAll(b => b._destroyed);
			keysNow.Clear(); buttonsNow.Clear();
			time += DeltaTime;
		}

		static bool Live(MonoBehaviour b) => !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;

		// ---- lifecycle
		internal static void Added(Component c) {
			if (!(c is MonoBehaviour b) || c.gameObject._template) return;
			behaviours.Add(b);
			Sync(b);
		}

		internal static void EndDefer() {
			if (--deferDepth > 0) return;
			var list = deferred.ToArray();
			deferred.Clear();
			foreach (var b in list) Sync(b);
		}

		/// <summary>Brings a behaviour's callbacks in line with its state: Awake on first activation, OnEnable/OnDisable
		/// as it turns live or not; deactivating the object stops its coroutines.</summary>
		internal static void Sync(MonoBehaviour b) {
			if (deferDepth > 0) { deferred.Add(b); return; }
			if (b._destroyed) return;
			bool act = b.gameObject.activeInHierarchy;
			if (act && !b._awoken) { b._awoken = true; Call(b, "Awake"); }
			bool on = !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;
			if (on && !b._onEnabled) { b._onEnabled = true; Call(b, "OnEnable"); }
			else if (!on && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
			if (!act) StopCoroutines(b, co => true);
		}

		internal static void ActivityChanged(GameObject go, bool was) {
			if (was == go.activeInHierarchy) return;
			foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true)) Sync(b);
		}

		// ---- destroy
		internal static void DestroyLater(Object o, float t) { if (o) doomed.Add((o, time + t)); }

		internal static void DestroyNow(Object o) {
			if (!o) return;
			if (o is GameObject go) {
				Transform p = go.transform._parent;
				Kill(go);
				if (p != null) p._children.Remove(go.transform);
				objects.RemoveAll(x => x._destroyed);
			} else if (o is Component c) { KillComponent(c); c._go.comps.Remove(c); }
			else o._destroyed = true;
		}

		static void Kill(GameObject go) {
			foreach (var c in go.comps.ToArray()) KillComponent(c);
			foreach (var ch in go.transform._children.ToArray()) Kill(ch.gameObject);
			go._destroyed = true;
		}

		static void KillComponent(Component c) {
			if (c is MonoBehaviour b && !b._destroyed) {
				if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
				StopCoroutines(b, co => true);
				invokes.RemoveAll(i => i.owner == b);
				if (b._awoken) Call(b, "OnDestroy");
			}
			c._destroyed = true;
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine up to its next wait: a yielded IEnumerator (CustomYieldInstruction too) runs nested and
		// the outer one goes on when it ends; WaitForSeconds waits; anything else waits one frame.
		static void Advance(Coroutine co) {
			co.frameRan = frame;
			while (co.stack.Count > 0 && !co.done) {
				IEnumerator top = co.stack.Peek();
				bool more = false;
				Guard(() => more = top.MoveNext());
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				switch (top.Current) {
					case IEnumerator e: co.stack.Push(e); continue;
					case WaitForSeconds w: co.resumeAt = time + w.seconds; return;
					default: return;
				}
			}
			co.done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which) {
			foreach (var co in coroutines) if (co.owner == owner && which(co)) co.done = true;
		}

		// ---- reflection
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>The most derived method of that name (any visibility) with no parameter or one, the one-parameter
		/// form preferred when withArg.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool withArg) {
			var key = (type, name, withArg);
			if (methods.TryGetValue(key, out var found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToList();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return methods[key] = found;
		}

		static object Call(MonoBehaviour b, string name) {
			var m = FindMethod(b.GetType(), name, false);
			if (m == null || m.GetParameters().Length != 0) return null;
			object r = null;
			Guard(() => r = m.Invoke(b, null));
			return r;
		}

		// Like Unity: an exception in a callback is logged and the frame goes on.
		static void Guard(Action a) {
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}
	}
}
