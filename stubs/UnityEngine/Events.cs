// Part of the engine stand-in (stands in for UnityEngine.Events): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added while the host builds a scene or prefab stand for the ones set in the editor
		// (persistent: copied by Instantiate, kept by RemoveAllListeners); the rest are run-time listeners.
		internal List<Delegate> persistent = new List<Delegate>();
		[NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
		protected void Add(Delegate d)
		{
			if (d == null) return;
			(EngineHost.Building ? persistent : listeners).Add(d);
		}
		protected Delegate[] Snapshot() { List<Delegate> all = new List<Delegate>(persistent); all.AddRange(listeners); return all.ToArray(); }
		protected static void Run(Action call) { call(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { foreach (Delegate d in Snapshot()) Run(() => ((UnityAction)d)()); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) Run(() => ((UnityAction<T0>)d)(arg0)); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) Run(() => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
	}
}
