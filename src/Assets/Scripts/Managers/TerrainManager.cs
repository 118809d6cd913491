using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The terrain of the scene and where footprints stay on it: only where the dominant ground texture (splat layer)
	/// takes prints (snow, not rock). With no layers listed every layer takes prints.
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Terrain Manager")]
	public sealed class TerrainManager : Manager
	{
		private static TerrainManager s_instance = null;

		// the scene's terrain; found by the "Terrain" tag or as the active terrain when not set
		public UnityEngine.Terrain m_terrain = null;

		// splat layers of the terrain that take footprints
		public List<int> m_footPrintLayers = new List<int>();

		#region Instance
		protected override void Awake()
		{
			if (s_instance != null && s_instance != this)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if ((object)s_instance == this)
			{
				s_instance = null;
			}
		}

		// The scene is loaded: find its terrain.
		public override void Prepare()
		{
			m_terrain = FindTerrain();
		}

		public override void Reset()
		{
			m_terrain = null;
		}
		#endregion

		#region Methods
		private static UnityEngine.Terrain FindTerrain()
		{
			GameObject[] objects = GameObject.FindGameObjectsWithTag(Consts.T_TERRAIN);
			for (int i = 0; i < objects.Length; ++i)
			{
				UnityEngine.Terrain t = objects[i].GetComponent<UnityEngine.Terrain>();
				if (t != null)
				{
					return t;
				}
			}

			return UnityEngine.Terrain.activeTerrain;
		}

		// A footprint may be left at the point: it is on the terrain, on a layer that takes prints.
		public static bool CanFootPrint(Vector3 point)
		{
			UnityEngine.Terrain t = terrain;
			if (t == null || t.terrainData == null)
			{
				return false;
			}

			TerrainData data = t.terrainData;
			Vector3 local = point - t.GetPosition();
			Vector3 size = data.size;
			if (local.x < 0.0f || local.z < 0.0f || local.x > size.x || local.z > size.z)
			{
				return false;
			}

			List<int> layers = s_instance != null ? s_instance.m_footPrintLayers : null;
			if (layers == null || layers.Count == 0)
			{
				return true;
			}

			return layers.Contains(GetDominantLayer(data, local));
		}

		// The splat layer that covers most of the ground at the point (local to the terrain).
		private static int GetDominantLayer(TerrainData data, Vector3 local)
		{
			int x = Mathf.Clamp((int)(local.x / data.size.x * data.alphamapWidth), 0, data.alphamapWidth - 1);
			int z = Mathf.Clamp((int)(local.z / data.size.z * data.alphamapHeight), 0, data.alphamapHeight - 1);
			float[,,] alphas = data.GetAlphamaps(x, z, 1, 1);

			int best = 0;
			for (int l = 1; l < alphas.GetLength(2); ++l)
			{
				if (alphas[0, 0, l] > alphas[0, 0, best])
				{
					best = l;
				}
			}

			return best;
		}
		#endregion

		#region Properties
		public static TerrainManager instance
		{
			get { return s_instance; }
		}

		public static UnityEngine.Terrain terrain
		{
			get
			{
				if (s_instance != null)
				{
					if (s_instance.m_terrain == null)
					{
						s_instance.m_terrain = FindTerrain();
					}
					return s_instance.m_terrain;
				}

				return UnityEngine.Terrain.activeTerrain;
			}
		}

		public override int type
		{
			get { return alrato.Manager.Terrain; }
		}
		#endregion
	}
}
