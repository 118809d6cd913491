// Stand-in for UnityEngine.Gradient: colour keys and alpha keys over 0..1, blended linearly and held beyond the end keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		private GradientColorKey[] m_pColorKeys;
		private GradientAlphaKey[] m_pAlphaKeys;

		// White and opaque throughout.
		public Gradient()
		{
			m_pColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			m_pAlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		// Copies, sorted by time.
		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_pColorKeys.Clone(); }
			set { m_pColorKeys = SortedColorKeys(value); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_pAlphaKeys.Clone(); }
			set { m_pAlphaKeys = SortedAlphaKeys(value); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			m_pColorKeys = SortedColorKeys(colorKeys);
			m_pAlphaKeys = SortedAlphaKeys(alphaKeys);
		}

		private static GradientColorKey[] SortedColorKeys(GradientColorKey[] keys)
		{
			GradientColorKey[] copy = keys != null ? (GradientColorKey[])keys.Clone() : new GradientColorKey[0];
			float[] times = new float[copy.Length];
			for (int i = 0; i < copy.Length; i++)
				times[i] = copy[i].time;
			Array.Sort(times, copy);
			return copy;
		}

		private static GradientAlphaKey[] SortedAlphaKeys(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] copy = keys != null ? (GradientAlphaKey[])keys.Clone() : new GradientAlphaKey[0];
			float[] times = new float[copy.Length];
			for (int i = 0; i < copy.Length; i++)
				times[i] = copy[i].time;
			Array.Sort(times, copy);
			return copy;
		}

		// The colour at time: rgb from the colour keys, a from the alpha keys.
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_pColorKeys.Length;
			if (n > 0)
			{
				if (time <= m_pColorKeys[0].time)
					c = m_pColorKeys[0].color;
				else if (time >= m_pColorKeys[n - 1].time)
					c = m_pColorKeys[n - 1].color;
				else
				{
					int i = 1;
					while (m_pColorKeys[i].time < time)
						i++;
					GradientColorKey k0 = m_pColorKeys[i - 1];
					GradientColorKey k1 = m_pColorKeys[i];
					float span = k1.time - k0.time;
					// Colours and alphas always blend linearly between neighbouring keys here,
					// while Unity's Gradient also has a mode property whose Fixed setting holds
					// each key's value up to the next key.
					c = span > 0f ? Color.LerpUnclamped(k0.color, k1.color, (time - k0.time) / span) : k1.color;
				}
			}

			float alpha = 1f;
			int m = m_pAlphaKeys.Length;
			if (m > 0)
			{
				if (time <= m_pAlphaKeys[0].time)
					alpha = m_pAlphaKeys[0].alpha;
				else if (time >= m_pAlphaKeys[m - 1].time)
					alpha = m_pAlphaKeys[m - 1].alpha;
				else
				{
					int i = 1;
					while (m_pAlphaKeys[i].time < time)
						i++;
					GradientAlphaKey k0 = m_pAlphaKeys[i - 1];
					GradientAlphaKey k1 = m_pAlphaKeys[i];
					float span = k1.time - k0.time;
					alpha = span > 0f ? Mathf.LerpUnclamped(k0.alpha, k1.alpha, (time - k0.time) / span) : k1.alpha;
				}
			}
			return new Color(c.r, c.g, c.b, alpha);
		}
	}
}
