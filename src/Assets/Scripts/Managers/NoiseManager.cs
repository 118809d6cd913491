using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Who hears what. Noise sources (the player, a radio) are managed while they exist, listeners (the enemies) too.
	/// A noise event (a blow, a shot, a dropped item) reaches every listener in range at once; the lasting sources are
	/// searched by the listeners themselves, which the manager asks to do twice a second.
	/// A noise is heard within its distance (at most C_MAX_NOISE_DISTANCE) and C_MAX_NOISE_DISTANCE_VERTICAL of height.
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Noise Manager")]
	public sealed class NoiseManager : Manager
	{
		public const float C_SEARCH_INTERVAL = 0.5f;

		private static NoiseManager s_instance = null;

		private static List<INoiseSource> s_sources = new List<INoiseSource>();
		private static List<INoiseListener> s_listeners = new List<INoiseListener>();

		private float m_pSearchTime = 0.0f;

		#region Instance
		protected override void Awake()
		{
			if (s_instance != null)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;

			DontDestroyOnLoad(gameObject);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if ((object)s_instance == this)
			{
				s_instance = null;
			}
		}

		private void Update()
		{
			if (CoreManager.isPaused)
			{
				return;
			}

			m_pSearchTime += CoreManager.deltaTime;
			if (m_pSearchTime < C_SEARCH_INTERVAL)
			{
				return;
			}

			m_pSearchTime = 0.0f;

			foreach (INoiseListener listener in s_listeners.ToArray())
			{
				if (IsAlive(listener))
				{
					listener.UpdateNoiseSearch();
				}
			}
		}

		// Forgets the sources and listeners destroyed with the scene.
		public override void Reset()
		{
			s_sources.RemoveAll(source => !IsAlive(source));
			s_listeners.RemoveAll(listener => !IsAlive(listener));
			m_pSearchTime = 0.0f;
		}
		#endregion

		#region Sources and listeners
		public static bool ManageNoise(INoiseSource source)
		{
			if (source == null || s_sources.Contains(source))
			{
				return false;
			}

			s_sources.Add(source);
			return true;
		}

		public static bool UnmanageNoise(INoiseSource source)
		{
			return s_sources.Remove(source);
		}

		public static bool ManageListener(INoiseListener listener)
		{
			if (listener == null || s_listeners.Contains(listener))
			{
				return false;
			}

			s_listeners.Add(listener);
			return true;
		}

		public static bool UnmanageListener(INoiseListener listener)
		{
			return s_listeners.Remove(listener);
		}
		#endregion

		#region Noise
		// Tells every listener the noise reaches about it.
		public static void NoiseEvent(NoiseData noise)
		{
			if (!noise.isValid || noise.distance <= 0.0f)
			{
				return;
			}

			Vector3 position = noise.position;
			float distance = noise.distance;

			foreach (INoiseListener listener in s_listeners.ToArray())
			{
				if (!IsAlive(listener) || (object)listener == (object)noise.source)
				{
					continue;
				}

				if (CanHear(position, distance, listener.center))
				{
					listener.OnNoise(noise);
				}
			}
		}

		// The nearest managed source heard at the point, other than the ignored ones.
		public static bool TryGetNearNoiseSource(Vector3 point, List<INoiseSource> ignored, out NoiseData noise)
		{
			noise = NoiseData.none;

			INoiseSource best = null;
			float bestDistance = float.MaxValue;

			for (int i = 0; i < s_sources.Count; ++i)
			{
				INoiseSource source = s_sources[i];
				if (!IsAlive(source) || (ignored != null && ignored.Contains(source)))
				{
					continue;
				}

				float noiseDistance = source.noiseDistance;
				if (noiseDistance <= 0.0f)
				{
					continue;
				}

				Vector3 center = source.center;
				if (!CanHear(center, noiseDistance, point))
				{
					continue;
				}

				float d = Vector3.Distance(center, point);
				if (d < bestDistance)
				{
					bestDistance = d;
					best = source;
				}
			}

			if (best == null)
			{
				return false;
			}

			noise = new NoiseData(best);
			return true;
		}

		public static bool CanHear(Vector3 noisePosition, float noiseDistance, Vector3 listenerPosition)
		{
			if (Mathf.Abs(noisePosition.y - listenerPosition.y) > Consts.C_MAX_NOISE_DISTANCE_VERTICAL)
			{
				return false;
			}

			return Vector3.Distance(noisePosition, listenerPosition) <= Mathf.Min(noiseDistance, Consts.C_MAX_NOISE_DISTANCE);
		}

		// Null, or an engine object that was destroyed, is not alive.
		private static bool IsAlive(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			Object engineObject = obj as Object;
			return (object)engineObject == null || engineObject != null;
		}
		#endregion

		#region Properties
		public static NoiseManager instance
		{
			get { return s_instance; }
		}

		public override int type
		{
			get { return alrato.Manager.Noise; }
		}
		#endregion
	}
}
