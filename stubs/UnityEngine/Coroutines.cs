// Part of the engine stand-in (stands in for Unity's coroutine scheduler, yield instructions and message lookup).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs coroutines by hand: Start pushes the routine onto a per-coroutine stack, and Advance
	/// steps the top enumerator, pushing any yielded plain IEnumerator as a nested routine and
	/// popping finished ones, until something to wait on is yielded. Run, called per frame first
	/// with endOfFrame false and then true, resumes each routine whose wait Ready judges over, and
	/// finishes those whose owner is gone. Each coroutine is listed in All and in its owner's
	/// routines, and Finish removes it from both. Messages finds message methods by reflection and
	/// caches them per type and name; Send prefers a fitting one-argument overload over a
	/// parameterless one.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal string MethodName;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;        // what the routine yielded last
		internal int ResumeFrame;       // for null / WaitForSeconds: not before this frame
		internal float ResumeTime;      // for WaitForSeconds: scaled time to reach
		internal bool Done;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> All = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { Owner = owner, MethodName = methodName };
			c.Stack.Push(routine);
			All.Add(c);
			owner.routines.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in owner.routines.ToArray())
				if (which(c)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.Done = true;
			c.Stack.Clear();
			c.Owner.routines.Remove(c);
			All.Remove(c);
		}

		/// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.Done)
			{
				if (c.Stack.Count == 0) { Finish(c); return; }
				IEnumerator top = c.Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.Done) return;
				if (!more) { c.Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.Stack.Push((IEnumerator)y); continue; }
				c.Waiting = y;
				c.ResumeFrame = Time.frameCount + 1;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) c.ResumeTime = Time.time + ws.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.Waiting;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is Coroutine) return ((Coroutine)w).Done;
			if (Time.frameCount < c.ResumeFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.ResumeTime;
			return true;
		}

		/// <summary>Resumes every routine whose wait is over (endOfFrame: the WaitForEndOfFrame ones).</summary>
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in All.ToArray())
			{
				if (c.Done) continue;
				if (c.Owner.isDestroyed || c.Owner.gameObject == null) { Finish(c); continue; }
				if (!Ready(c, endOfFrame)) continue;
				Advance(c);
			}
		}

		internal static void StopAllOn(GameObject go)
		{
			foreach (Component comp in go.components)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null) Stop(mb, c => true);
			}
		}

		internal static void Clear() { foreach (Coroutine c in All.ToArray()) Finish(c); All.Clear(); }
	}

	/// <summary>Finds Unity messages (Awake, Update, ...) by reflection, public or private, in the class or its bases.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					// an override is found on the most derived class first; skip base declarations it overrides
					if (list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
					list.Add(m);
				}
			}
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(Type type, string name) { return Find(type, name).Length > 0; }

		static MethodInfo Pick(MethodInfo[] ms, object arg, bool withArg)
		{
			if (withArg)
			{
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && (arg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
			}
			foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) return m;
			return null;
		}

		/// <summary>Calls a parameterless message; exceptions are logged like the engine does. Returns its result.</summary>
		internal static object Call(MonoBehaviour target, string name)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), null, false);
			if (m == null) return null;
			return Invoke(target, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		/// <summary>SendMessage: calls name(value) or name(); true when a method was found.</summary>
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = Pick(ms, value, true);
			if (m == null) return false;
			object r = Invoke(target, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			if (r is IEnumerator && target.gameObject.activeInHierarchy) target.StartCoroutine((IEnumerator)r);
			return true;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			MethodInfo m = Pick(ms, value, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Invoke(target, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
		}
	}
}
