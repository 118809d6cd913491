/*
 * Wraps a Unity coroutine so callers can poll isInProcess. The flag is set before StartCoroutine,
 * and Run clears it in finally when the target ends or throws. If the owner is not a
 * MonoBehaviour, nothing runs and the flag stays false. WaitForRealSeconds counts real time, so a
 * time scale of zero does not stall it.
 */
using System.Collections;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A coroutine that tells whether it still runs.
	/// </summary>
	public class Coroutine
	{
		private bool m_pIsInProcess = false;

		public Coroutine()
		{
		}

		private IEnumerator Run(IEnumerator target)
		{
			m_pIsInProcess = true;

			try
			{
				while (target.MoveNext())
					yield return target.Current;
			}
			finally
			{
				m_pIsInProcess = false;
			}
		}

		// Public methods
		public static Coroutine StartCoroutineWithResult(object owner, IEnumerator target)
		{
			Coroutine coroutine = new Coroutine();

			MonoBehaviour behaviour = owner as MonoBehaviour;
			if (behaviour != null)
			{
				coroutine.m_pIsInProcess = true;
				behaviour.StartCoroutine(coroutine.Run(target));
			}

			return coroutine;
		}

		public static IEnumerator WaitForRealSeconds(float time)
		{
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + time)
				yield return null;
		}

		// Fields
		public bool isInProcess { get { return m_pIsInProcess; } }
	}
}
