// Stand-in for UnityEngine.AnimationCurve: keys sorted by time, evaluated as cubic Hermite segments; clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> m_pKeys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		#region Keys

		// A copy of the keys; setting replaces them all (sorted by time).
		public Keyframe[] keys
		{
			get { return m_pKeys.ToArray(); }
			set
			{
				m_pKeys = new List<Keyframe>();
				if (value != null)
					m_pKeys.AddRange(value);
				SortKeys();
			}
		}

		public int length { get { return m_pKeys.Count; } }

		public Keyframe this[int index]
		{
			get { return m_pKeys[index]; }
		}

		private void SortKeys()
		{
			// Stable, so keys at equal times keep their order.
			List<Keyframe> sorted = new List<Keyframe>(m_pKeys.Count);
			foreach (Keyframe k in m_pKeys)
			{
				int i = sorted.Count;
				while (i > 0 && sorted[i - 1].time > k.time)
					i--;
				sorted.Insert(i, k);
			}
			m_pKeys = sorted;
		}

		private int IndexOfTime(float time)
		{
			for (int i = 0; i < m_pKeys.Count; i++)
				if (m_pKeys[i].time == time)
					return i;
			return -1;
		}

		// Inserts the key in time order; -1 if a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			if (IndexOfTime(key.time) >= 0)
				return -1;
			int index = 0;
			while (index < m_pKeys.Count && m_pKeys[index].time < key.time)
				index++;
			m_pKeys.Insert(index, key);
			return index;
		}

		// Adds a key on the curve's present slope at that time, so the shape around it barely changes.
		public int AddKey(float time, float value)
		{
			float slope = 0f;
			if (m_pKeys.Count >= 2)
			{
				const float h = 1e-3f;
				slope = (Evaluate(time + h) - Evaluate(time - h)) / (2f * h);
			}
			return AddKey(new Keyframe(time, value, slope, slope));
		}

		#endregion

		#region Evaluation

		// The curve's value at time: the key values at the keys, Hermite segments between, the end values outside.
		public float Evaluate(float time)
		{
			int count = m_pKeys.Count;
			if (count == 0)
				return 0f;
			Keyframe first = m_pKeys[0];
			Keyframe last = m_pKeys[count - 1];
			if (count == 1 || time <= first.time)
				return first.value;
			if (time >= last.time)
				return last.value;

			int i = 1;
			while (i < count - 1 && m_pKeys[i].time < time)
				i++;
			return EvaluateSegment(m_pKeys[i - 1], m_pKeys[i], time);
		}

		private static float EvaluateSegment(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			// An infinite tangent makes a step: hold the first value until the next key.
			if (float.IsInfinity(m0) || float.IsInfinity(m1) || float.IsNaN(m0) || float.IsNaN(m1))
				return k0.value;

			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}

		#endregion

		#region Ready-made curves

		// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, slope),
				new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(
				new Keyframe(timeStart, value, 0f, 0f),
				new Keyframe(timeEnd, value, 0f, 0f));
		}

		#endregion
	}
}
