// Stands in for the Unity engine's object model: Object (null after Destroy, Instantiate cloning a hierarchy with its
// references remapped), GameObject, Component, Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine {
	public class Object {
		[NonSerialized] internal string _name;
		[NonSerialized] internal bool _destroyed;

		public virtual string name { get => _name; set => _name = value; }
		/// <summary>
		/// Unlike Unity, which puts the type's full name with its namespace in the brackets (for
		/// example "Cube (UnityEngine.GameObject)"), this gives the short type name; a destroyed
		/// object gives "null", as in Unity.
		/// </summary>
		public override string ToString() => this ? name + " (" + GetType().Name + ")" : "null";

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !Alive(this);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		/// <summary>Destroyed at the end of the frame (after t seconds when given), as in Unity.</summary>
		public static void Destroy(Object o, float t = 0f) => EngineHost.DestroyLater(o, t);
		/// <summary>Keeps a root object through scene loads.</summary>
		public static void DontDestroyOnLoad(Object o) { if (o is GameObject go) go._keep = true; }

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object =>
			(T)Clone(original, parent, false, position, rotation);

		// ---- cloning: every field not marked [NonSerialized] is copied; Objects inside the clone are remapped.
		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot) {
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				CopyFields(original, copy, map);
				copy._name = original.name + "(Clone)";
				return copy;
			}
			EngineHost.deferDepth++;
			try {
				GameObject root = CloneTree(src, null, map);
				foreach (var kv in map.ToList())
					if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
				foreach (var kv in map)
					if (kv.Value is Component c && !(c is Transform)) EngineHost.Added(c);
				root._name = src.name + "(Clone)";
				Transform rt = root.transform, st = src.transform;
				rt.SetParent(parent, false);
				if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot; }
				else if (worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
				return (Object)map[original];
			} finally { EngineHost.EndDefer(); }
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map) {
			var go = new GameObject(src.name, src.transform is RectTransform);
			go._active = src._active;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) { go.transform._parent = parent; parent._children.Add(go.transform); }
			foreach (var c in src.comps) {
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (var ch in src.transform._children) CloneTree(ch.gameObject, go.transform, map);
			return go;
		}

		/// <summary>
		/// Unlike Unity's Instantiate, which copies only public fields and fields marked
		/// [SerializeField], the clone here gets every instance field, private ones included, that
		/// lacks [NonSerialized].
		/// </summary>
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type type) {
			lock (fieldCache) {
				if (fieldCache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false)));
				return fieldCache[type] = list.ToArray();
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map) {
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		// Objects: the clone's own when inside the clone, else the same. Arrays and lists: new ones with remapped Objects.
		// UnityEvents: new ones with the persistent listeners. Other mutable classes: a shallow copy (framework types with
		// a copy constructor through it; other framework types shared).
		static object CloneValue(object v, Dictionary<object, object> map) {
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out var c) ? c : o;
				case string _: case Delegate _: case MemberInfo _: return v;
				case UnityEventBase e: return e.CloneWith(map);
				case Array a: {
					var n = (Array)a.Clone();
					if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < n.Length; i++) n.SetValue(Elem(n.GetValue(i), map), i);
					return n;
				}
			}
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (v is IList l && t.GetConstructor(Type.EmptyTypes) != null) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in l) n.Add(Elem(x, map));
				return n;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System")) {
				if (v is ICollection && t.GetConstructors().Any(k => k.GetParameters().Length == 1 && k.GetParameters()[0].ParameterType.IsInstanceOfType(v)))
					return Activator.CreateInstance(t, v);
				return v;
			}
			// Unlike Unity, which copies a serializable class field by value together with its
			// nested fields, this copy is shallow, so objects held inside it stay shared with the
			// original.
			return memberwiseClone.Invoke(v, null);
		}
		static object Elem(object x, Dictionary<object, object> map) => x is Object || x is Array ? CloneValue(x, map) : x;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal bool _active = true, _template, _keep;

		public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform))) {
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool rect) {
			_name = name;
			_template = EngineHost.templateDepth > 0;
			Attach(rect ? new RectTransform() : new Transform());
			EngineHost.objects.Add(this);
		}

		internal void Attach(Component c) { c._go = this; comps.Add(c); }

		public Transform transform => (Transform)comps[0];
		public GameObject gameObject => this;
		public bool activeSelf => _active;
		/// <summary>False for prefab templates (kept out of the scene) and under an inactive parent.</summary>
		public bool activeInHierarchy => !_destroyed && !_template && ActiveInTree;
		internal bool ActiveInTree => _active && (transform._parent == null || transform._parent.gameObject.ActiveInTree);

		public void SetActive(bool value) {
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			EngineHost.ActivityChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (!type.IsInstanceOfType(transform)) ReplaceTransform();
				return transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc._type != null && GetComponent(rc._type) == null) AddComponent(rc._type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			EngineHost.Added(c);
			return c;
		}

		// AddComponent<RectTransform> on a plain Transform turns it into a RectTransform, keeping place and children.
		void ReplaceTransform() {
			Transform old = transform;
			var nu = new RectTransform { _go = this, _parent = old._parent, _children = old._children };
			nu.localRotation = old.localRotation; nu.localScale = old.localScale; nu.localPosition = old.localPosition;
			comps[0] = nu;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = nu;
			foreach (var ch in nu._children) ch._parent = nu;
			old._destroyed = true;
		}

		public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().ToArray();
		public T GetComponentInParent<T>(bool includeInactive = false) {
			for (Transform t = transform; t != null; t = t._parent)
				if (includeInactive || t.gameObject.ActiveInTree) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		IEnumerable<GameObject> Tree(bool inactive) {
			if (!inactive && !ActiveInTree) yield break;
			yield return this;
			foreach (var ch in transform._children.ToList())
				foreach (var g in ch.gameObject.Tree(inactive)) yield return g;
		}

		/// <summary>An active scene object by name, or by path "a/b" (a named object, then its child b).</summary>
		public static GameObject Find(string name) {
			// Unlike Unity, where a path starting with "/" must begin at a root object, a leading
			// slash is stripped here and the first part may match any active object, root or not.
			int k = name.IndexOf('/', 1);
			string first = k < 0 ? name.TrimStart('/') : name.Substring(0, k).TrimStart('/');
			foreach (var go in EngineHost.objects.ToList()) {
				if (go.name != first || !go.activeInHierarchy) continue;
				if (k < 0) return go;
				var t = go.transform.Find(name.Substring(k + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		/// <summary>Calls methodName (public or private) on every MonoBehaviour here; nothing on an inactive object.</summary>
		public void SendMessage(string methodName, object value = null) {
			if (!activeInHierarchy) return;
			foreach (var c in comps.ToList()) {
				if (!(c is MonoBehaviour b) || b._destroyed) continue;
				var m = EngineHost.FindMethod(b.GetType(), methodName, value != null);
				// A method that no MonoBehaviour here has is skipped without a message, whereas
				// Unity's default SendMessageOptions.RequireReceiver logs an error.
				m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject _go;
		public GameObject gameObject => _go;
		public Transform transform => _go.transform;
		public override string name { get => _go.name; set => _go.name = value; }
		public T GetComponent<T>() => _go.GetComponent<T>();
		public T[] GetComponents<T>() => _go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => _go.SendMessage(methodName, value);
	}

	public class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour b) EngineHost.Sync(b); }
		}
	}
}
