/*
 * Collects every snow dust area once at Awake and updates them all on frames that
 * CoreManager.FrameIsUpdatable(2) allows, and only when a WeatherManager exists. Reset clears all
 * areas at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
	[AddComponentMenu("Polar Forge/Weather/Snow Dust Manager")]
	public sealed class SnowDustManager : Manager
	{
		private static SnowDustManager s_instance = null;

		List<SnowDustArea> m_pAreas = new List<SnowDustArea>();

		public override int type
		{
			get { return ManagerType.SnowDustManager; }
		}

		public static SnowDustManager instance
		{
			get { return s_instance; }
		}

		protected override void Awake()
		{
			base.Awake();

			// FindObjectsOfType finds only active objects, so areas inactive at this point are
			// never updated.
			SnowDustArea[] areas = FindObjectsOfType<SnowDustArea>();

			m_pAreas.AddRange(areas);

			s_instance = this;
		}

		private void Update()
		{
			if (CoreManager.isPaused) return;

			if (CoreManager.FrameIsUpdatable(2) && (WeatherManager.instance != null))
			{
				for (int i = 0; i < m_pAreas.Count; i++)
				{
					m_pAreas[i].UpdateState();
				}
			}
		}

		public void Reset()
		{
			for (int i = 0; i < m_pAreas.Count; i++)
			{
				m_pAreas[i].Reset();
			}
		}
	}
}
