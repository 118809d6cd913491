// Stand-in for UnityEngine.MonoBehaviour: coroutines (by enumerator or by method name), Invoke timers and print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public static void print(object message) { Debug.Log(message); }

		#region coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		private Coroutine StartCoroutine(string methodName, object value, bool hasArg)
		{
			MethodInfo method = null;
			foreach (MethodInfo m in Messages.Find(GetType(), methodName))
			{
				if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
				int n = m.GetParameters().Length;
				if (method == null || (hasArg ? n == 1 : n == 0)) method = m;
			}
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
				return null;
			}
			if (!gameObject.IsLiveActive)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started because the game object '" + name + "' is inactive!", this);
				return null;
			}
			object[] args = null;
			if (method.GetParameters().Length == 1)
			{
				Type pt = method.GetParameters()[0].ParameterType;
				args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, this);
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				if (c.m_methodName == methodName) Coroutines.Stop(c);
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null) return;
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				if (ReferenceEquals(c.m_routine, routine)) Coroutines.Stop(c);
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null || !ReferenceEquals(routine.m_owner, this)) return;
			Coroutines.Stop(routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time)
		{
			Coroutines.AddInvoke(this, methodName, time, -1f);
		}

		public void CancelInvoke()
		{
			Coroutines.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Coroutines.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return Coroutines.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Coroutines.IsInvoking(this, methodName);
		}

		#endregion
	}
}
