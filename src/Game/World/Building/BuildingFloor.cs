using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// One floor of a building: the renderers on it (its own and those of the objects placed on it, kept under
	/// objectsContainer), shown or hidden together, and what being inside it does: the light over the day, the
	/// warmth, how much of the noise made inside carries and how loud the wind is heard.
	/// Its uid names it in saves ("floor_uid").
	/// </summary>
	[AddComponentMenu("CyroZo/World/Building Floor")]
	public class BuildingFloor : Manager
	{
		public string m_uid = string.Empty;

		// 0 the ground floor, 1 the one above, ...
		public int m_level = 0;

		// parent of the objects placed on the floor (the floor itself when not set)
		public Transform m_objectsContainer = null;

		// light inside over the day (0..1 of the day); white leaves it to the weather's building ambient
		public Gradient m_ambient = new Gradient();

		// degrees added to the temperature inside
		public float m_temperature = 0.0f;

		// factors of the noise made inside: blows, shots, dropped items; steps
		public float m_noiseFactor = 1.0f;
		public float m_moveNoiseFactor = 1.0f;

		// factor of the wind's volume heard inside
		public float m_windSoundVolumeFactor = 1.0f;

		private List<Renderer> m_pRenderers = new List<Renderer>();
		private bool m_pVisible = true;

		#region Instance
		protected override void Awake()
		{
			base.Awake();

			if (m_objectsContainer == null)
			{
				m_objectsContainer = transform;
			}

			ManageRenderers(new List<Renderer>(GetComponentsInChildren<Renderer>(true)));
		}
		#endregion

		#region Methods
		// Takes the renderers into the floor: they are shown and hidden with it.
		public void ManageRenderers(List<Renderer> renderers)
		{
			if (renderers == null)
			{
				return;
			}

			for (int i = 0; i < renderers.Count; ++i)
			{
				Renderer r = renderers[i];
				if (r == null || m_pRenderers.Contains(r))
				{
					continue;
				}

				m_pRenderers.Add(r);
				if (!m_pVisible)
				{
					r.enabled = false;
				}
			}
		}

		public void UnmanageRenderers(List<Renderer> renderers)
		{
			if (renderers == null)
			{
				return;
			}

			for (int i = 0; i < renderers.Count; ++i)
			{
				m_pRenderers.Remove(renderers[i]);
			}
		}

		// Shows or hides the floor with what stands on it (and its blood decals).
		public void SetVisible(bool v)
		{
			if (m_pVisible == v)
			{
				return;
			}

			m_pVisible = v;

			m_pRenderers.RemoveAll(r => r == null);
			for (int i = 0; i < m_pRenderers.Count; ++i)
			{
				m_pRenderers[i].enabled = v;
			}

			if (DecalManager.instance != null)
			{
				DecalManager.instance.OnFloorVisibility(this, v);
			}
		}

		// The light inside at the time of day (0..1).
		public Color GetAmbient(float time)
		{
			return m_ambient != null ? m_ambient.Evaluate(time) : Color.white;
		}
		#endregion

		#region Properties
		public override string uid
		{
			get { return string.IsNullOrEmpty(m_uid) ? base.uid : m_uid; }
			set { m_uid = value; }
		}

		public int level
		{
			get { return m_level; }
		}

		public Transform objectsContainer
		{
			get { return m_objectsContainer != null ? m_objectsContainer : transform; }
		}

		public Building building
		{
			get { return GetComponentInParent<Building>(); }
		}

		public bool visible
		{
			get { return m_pVisible; }
			set { SetVisible(value); }
		}

		public float temperature
		{
			get { return m_temperature; }
		}

		public float noiseFactor
		{
			get { return m_noiseFactor; }
		}

		public float moveNoiseFactor
		{
			get { return m_moveNoiseFactor; }
		}

		public float windSoundVolumeFactor
		{
			get { return m_windSoundVolumeFactor; }
		}

		public override int type
		{
			get { return alrato.Manager.BuildingFloor; }
		}
		#endregion
	}
}
