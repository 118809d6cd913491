using UnityEngine;

namespace alrato
{
	public abstract class Timer
	{
		protected Timer() {}
	}

	public class UpdatableTimer : Timer
	{
		private float m_pDuration;
		private float m_pMaxDuration;

		public UpdatableTimer(float maxDuration)
		{
			Reset(maxDuration);
		}

		// Update the timer. Returns true if the duration is >= maxDuration false otherwise.
		public bool Update()
		{
			return Update(false);
		}
		// Update the timer. If autoReset is true and the duration is >= maxDuration, the timer is going to be reseted to 0, and the maxDuration stays the same.
		public bool Update(bool autoReset)
		{
			return Update(autoReset, m_pMaxDuration);
		}
		// Update the timer. If autoReset is true and the duration is >= maxDuration, the timer is going to be reseted to 0 and the maxDuration is going to be updated to maxDuration (the maxDuration argument of this function). Returns true if the timer is signaled (same as isSignaled) false otherwise.
		public bool Update(bool autoReset, float maxDuration)
		{
			// Adds one frame's delta per call, so calling Update more than once per frame advances
			// the timer faster.
			m_pDuration += CoreManager.deltaTime;

			// Read before Reset so the caller still sees the signal; overshoot is dropped, e.g.
			// max 1.0 reached at 1.02 restarts at 0.
			bool result = isSignaled;
			if (result && autoReset)
			{
				Reset(maxDuration);
			}

			return result;
		}

		// Resets the duration to 0.
		public void Reset()
		{
			// An infinite maxDuration keeps isSignaled false until a finite one is set.
			Reset(float.PositiveInfinity);
		}
		// Resets the duration to 0 and sets the maxDuration to maxDuration.
		public void Reset(float maxDuration)
		{
			m_pDuration		= 0.0f;
			m_pMaxDuration	= maxDuration;
		}

		// Returns true if the duration is >= maxDuration. False otherwise.
		public bool isSignaled
		{
			get
			{
				return m_pDuration >= m_pMaxDuration;
			}
		}
		public float duration
		{
			get
			{
				return m_pDuration;
			}
		}
		public float maxDuration
		{
			get
			{
				return m_pMaxDuration;
			}
		}
	}
}
