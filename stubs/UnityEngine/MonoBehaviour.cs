// Stands in for the Unity engine's MonoBehaviour: coroutines (run by EngineHost.Step on the frame clock), Invoke, print.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool _awoken, _started, _onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
		/// <summary>Starts the IEnumerator method of that name (public or private), with value when it takes one.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null) {
			var m = EngineHost.FindMethod(GetType(), methodName, value != null);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return EngineHost.StartCoroutine(this, routine);
		}

		/// <summary>Calls the method of that name after time seconds of frame time.</summary>
		public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, at = EngineHost.time + time });

		public static void print(object message) => Debug.Log(message);
	}

	/// <summary>Waits until Time.time has gone seconds past the time of the yield.</summary>
	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Yielding one waits a frame at a time while keepWaiting.</summary>
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	/// <summary>A running coroutine: a stack of IEnumerators (a yielded IEnumerator runs nested), when it goes on.</summary>
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal double resumeAt;
		internal bool done;
		internal int frameRan;
	}
}
