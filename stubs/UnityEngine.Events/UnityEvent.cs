// Stands in for the Unity engine's UnityEvents: runtime listeners (AddListener) and persistent ones (target + method
// name, as the inspector binds them; the host's scene set-up adds them and Instantiate copies them).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase {
		struct PersistentCall { public Object target; public string method; public object arg; public bool hasArg; }
		readonly List<PersistentCall> persistent = new List<PersistentCall>();

		/// <summary>Calls target's method (public or private) with the event's argument if it takes one, else with none.</summary>
		public void AddPersistentListener(Object target, string methodName) =>
			persistent.Add(new PersistentCall { target = target, method = methodName });
		/// <summary>Calls target's method with staticArg (converted to the parameter's type).</summary>
		public void AddPersistentListener(Object target, string methodName, object staticArg) =>
			persistent.Add(new PersistentCall { target = target, method = methodName, arg = staticArg, hasArg = true });

		// Persistent calls whose target is gone are skipped, as in Unity.
		protected void InvokePersistent(object eventArg, bool eventHasArg) {
			foreach (var p in persistent.ToArray()) {
				if (!p.target) continue;
				MethodInfo m = EngineHost.FindMethod(p.target.GetType(), p.method, p.hasArg || eventHasArg);
				if (m == null) throw new MissingMethodException(p.target.GetType().Name, p.method);
				var ps = m.GetParameters();
				object a = p.hasArg ? p.arg : eventArg;
				if (ps.Length == 0) m.Invoke(p.target, null);
				else m.Invoke(p.target, new[] { a == null || ps[0].ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, ps[0].ParameterType) });
			}
		}

		// A clone for Instantiate: same persistent calls, targets remapped through map; no runtime listeners.
		internal UnityEventBase CloneWith(IDictionary<object, object> map) {
			var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var p in persistent) {
				var q = p;
				if (q.target != null && map.TryGetValue(q.target, out var t)) q.target = (Object)t;
				e.persistent.Add(q);
			}
			return e;
		}
	}

	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		/// <summary>Persistent listeners first, then the runtime ones.</summary>
		public void Invoke() {
			InvokePersistent(null, false);
			foreach (var c in calls.ToArray()) c();
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) {
			InvokePersistent(arg0, true);
			foreach (var c in calls.ToArray()) c(arg0);
		}
	}
}
