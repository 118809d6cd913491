// Stand-in for UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate and
// CustomYieldInstruction, with the scheduler that runs coroutines and Invoke timers from the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, FixedUpdate, EndOfFrame, Other }

		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal Wait m_wait;
		internal int m_waitFrame;
		internal float m_waitUntil;
		internal Coroutine m_waitFor;
		internal List<Coroutine> m_waiters;

		internal Coroutine() { }
	}

	// The coroutine and Invoke scheduler, driven by EngineLoop.
	internal static class Coroutines
	{
		private static readonly List<Coroutine> s_running = new List<Coroutine>();
		private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

		private class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
			public bool cancelled;
		}

		#region coroutines

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (Object.IsNull(owner) || owner.m_destroying || !owner.gameObject.IsLiveActive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + ((object)owner == null ? "null" : owner.name) + "' is inactive!", owner);
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_methodName = methodName;
			owner.m_coroutines.Add(c);
			s_running.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine up to its next yield, and decides what it waits for.
		private static void Advance(Coroutine c)
		{
			if (c.m_done) return;
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, c.m_owner);
				more = false;
			}
			if (c.m_done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.m_routine.Current;
			c.m_waitFrame = Time.frameCount;
			c.m_waitFor = null;
			if (y == null) { c.m_wait = Coroutine.Wait.NextFrame; return; }
			WaitForSeconds ws = y as WaitForSeconds;
			if (ws != null)
			{
				c.m_wait = Coroutine.Wait.Seconds;
				c.m_waitUntil = Time.time + ws.m_Seconds;
				return;
			}
			if (y is WaitForFixedUpdate) { c.m_wait = Coroutine.Wait.FixedUpdate; return; }
			if (y is WaitForEndOfFrame) { c.m_wait = Coroutine.Wait.EndOfFrame; return; }
			Coroutine child = y as Coroutine;
			if (child == null)
			{
				IEnumerator nested = y as IEnumerator;
				if (nested != null) child = Start(c.m_owner, nested, null);
			}
			if (child != null && !child.m_done)
			{
				c.m_wait = Coroutine.Wait.Other;
				c.m_waitFor = child;
				if (child.m_waiters == null) child.m_waiters = new List<Coroutine>();
				child.m_waiters.Add(c);
				return;
			}
			// Anything else (a finished coroutine, an AsyncOperation that is done, a number): the next frame.
			c.m_wait = Coroutine.Wait.NextFrame;
		}

		private static void Finish(Coroutine c)
		{
			c.m_done = true;
			if ((object)c.m_owner != null) c.m_owner.m_coroutines.Remove(c);
			if (c.m_waiters == null) return;
			List<Coroutine> waiters = c.m_waiters;
			c.m_waiters = null;
			// A coroutine waiting for this one goes on at once, as in Unity.
			foreach (Coroutine w in waiters)
			{
				if (!w.m_done && w.m_wait == Coroutine.Wait.Other && ReferenceEquals(w.m_waitFor, c)) Advance(w);
			}
		}

		internal static void Stop(Coroutine c)
		{
			if (c.m_done) return;
			c.m_done = true;
			c.m_waiters = null;
			if ((object)c.m_owner != null) c.m_owner.m_coroutines.Remove(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (owner.m_coroutines.Count == 0) return;
			foreach (Coroutine c in owner.m_coroutines.ToArray()) Stop(c);
		}

		// Resumes the coroutines whose wait is over; kind is NextFrame (for null and WaitForSeconds), FixedUpdate or EndOfFrame.
		internal static void Run(Coroutine.Wait kind)
		{
			if (s_running.Count == 0) return;
			Coroutine[] snapshot = s_running.ToArray();
			int frame = Time.frameCount;
			foreach (Coroutine c in snapshot)
			{
				if (c.m_done) continue;
				if (Object.IsNull(c.m_owner)) { Stop(c); continue; }
				bool go;
				switch (c.m_wait)
				{
					case Coroutine.Wait.NextFrame: go = kind == Coroutine.Wait.NextFrame && c.m_waitFrame < frame; break;
					case Coroutine.Wait.Seconds: go = kind == Coroutine.Wait.NextFrame && c.m_waitFrame < frame && Time.time >= c.m_waitUntil; break;
					case Coroutine.Wait.FixedUpdate: go = kind == Coroutine.Wait.FixedUpdate; break;
					case Coroutine.Wait.EndOfFrame: go = kind == Coroutine.Wait.EndOfFrame; break;
					default: go = false; break;
				}
				if (go) Advance(c);
			}
		}

		internal static void Compact()
		{
			s_running.RemoveAll(c => c.m_done);
			s_invokes.RemoveAll(e => e.cancelled);
		}

		#endregion

		#region Invoke

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.time = Time.time + time;
			e.repeat = repeat;
			s_invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_invokes)
			{
				if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_invokes)
			{
				if (!e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) return true;
			}
			return false;
		}

		internal static void RunInvokes()
		{
			if (s_invokes.Count == 0) return;
			InvokeEntry[] snapshot = s_invokes.ToArray();
			foreach (InvokeEntry e in snapshot)
			{
				if (e.cancelled) continue;
				if (Object.IsNull(e.owner)) { e.cancelled = true; continue; }
				if (Time.time < e.time) continue;
				if (e.repeat > 0f) e.time += e.repeat;
				else e.cancelled = true;
				if (!Messages.Send(e.owner, e.method))
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.", e.owner);
					e.cancelled = true;
				}
			}
		}

		#endregion

		internal static void Clear()
		{
			foreach (Coroutine c in s_running) c.m_done = true;
			s_running.Clear();
			s_invokes.Clear();
		}
	}
}
