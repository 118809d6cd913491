// Stand-in for UnityEngine.Terrain, TerrainData and SplatPrototype: a height field (flat at the terrain's position until
// heights are set) that answers the terrain collider; splat maps are kept (layer 0 full until set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class SplatPrototype
	{
		public Texture2D texture;
	}

	public class TerrainData : Object
	{
		private int m_heightmapResolution = 33;
		private float[,] m_heights;		// [y, x], 0..1 of size.y; null = flat 0
		private int m_alphamapResolution = 16;
		private float[,,] m_alphamaps;	// [y, x, layer]; null = layer 0 everywhere
		private SplatPrototype[] m_splats = new SplatPrototype[0];
		internal int m_version;			// bumped when the heights change
		private int m_rangeVersion = -1;
		private float m_rangeLo, m_rangeHi;

		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

		public int heightmapResolution
		{
			get { return m_heightmapResolution; }
			set
			{
				int r = Math.Max(2, Math.Min(4097, value));
				if (r == m_heightmapResolution) return;
				m_heightmapResolution = r;
				m_heights = null;
				m_version++;
			}
		}

		#region heights

		/// <summary>
		/// Samples outside the heightmap come back as 0 here; Unity throws when the requested
		/// region leaves the heightmap.
		/// </summary>
		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] result = new float[Math.Max(0, height), Math.Max(0, width)];
			if (m_heights == null) return result;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int sx = xBase + x, sy = yBase + y;
					if (sx >= 0 && sy >= 0 && sx < m_heightmapResolution && sy < m_heightmapResolution) result[y, x] = m_heights[sy, sx];
				}
			}
			return result;
		}

		// Height in world units above the terrain's origin at normalized coordinates (0..1 across the field).
		public float GetInterpolatedHeight(float x, float y)
		{
			if (m_heights == null) return 0f;
			int n = m_heightmapResolution - 1;
			float fx = Mathf.Clamp01(x) * n, fy = Mathf.Clamp01(y) * n;
			int x0 = Math.Min(n - 1, (int)fx), y0 = Math.Min(n - 1, (int)fy);
			float tx = fx - x0, ty = fy - y0;
			float a = Mathf.Lerp(m_heights[y0, x0], m_heights[y0, x0 + 1], tx);
			float b = Mathf.Lerp(m_heights[y0 + 1, x0], m_heights[y0 + 1, x0 + 1], tx);
			return Mathf.Lerp(a, b, ty) * size.y;
		}

		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			if (m_heights == null) return Vector3.up;
			float du = 1f / (m_heightmapResolution - 1);
			float hl = GetInterpolatedHeight(x - du, y), hr = GetInterpolatedHeight(x + du, y);
			float hd = GetInterpolatedHeight(x, y - du), hu = GetInterpolatedHeight(x, y + du);
			float sx = 2f * du * size.x, sz = 2f * du * size.z;
			return new Vector3(-(hr - hl) / Mathf.Max(sx, 1e-6f), 1f, -(hu - hd) / Mathf.Max(sz, 1e-6f)).normalized;
		}

		internal Vector3 GetInterpolatedNormalAt(Vector3 local)
		{
			return GetInterpolatedNormal(size.x > 0f ? local.x / size.x : 0f, size.z > 0f ? local.z / size.z : 0f);
		}

		internal float CellSize
		{
			get { return Mathf.Max(1e-3f, Mathf.Min(size.x, size.z) / (m_heightmapResolution - 1)); }
		}

		// Lowest and highest surface, in world units above the terrain's origin.
		internal void HeightRange(out float lo, out float hi)
		{
			if (m_rangeVersion != m_version)
			{
				m_rangeVersion = m_version;
				m_rangeLo = m_rangeHi = 0f;
				if (m_heights != null)
				{
					m_rangeLo = float.MaxValue;
					m_rangeHi = float.MinValue;
					foreach (float h in m_heights)
					{
						if (h < m_rangeLo) m_rangeLo = h;
						if (h > m_rangeHi) m_rangeHi = h;
					}
				}
			}
			lo = m_rangeLo * size.y;
			hi = m_rangeHi * size.y;
		}

		#endregion

		#region splat maps

		public int alphamapLayers { get { return Math.Max(1, m_splats.Length); } }

		public int alphamapWidth { get { return m_alphamapResolution; } }
		public int alphamapHeight { get { return m_alphamapResolution; } }

		/// <summary>
		/// Samples outside the splat map get weight 1 on layer 0 and 0 on the other layers here;
		/// Unity throws for a region outside the alphamap.
		/// </summary>
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			int layers = alphamapLayers;
			float[,,] result = new float[Math.Max(0, height), Math.Max(0, width), layers];
			for (int j = 0; j < height; j++)
			{
				for (int i = 0; i < width; i++)
				{
					int sx = x + i, sy = y + j;
					bool inside = sx >= 0 && sy >= 0 && sx < m_alphamapResolution && sy < m_alphamapResolution;
					for (int l = 0; l < layers; l++)
					{
						if (m_alphamaps != null && inside) result[j, i, l] = m_alphamaps[sy, sx, l];
						else result[j, i, l] = l == 0 ? 1f : 0f;
					}
				}
			}
			return result;
		}

		#endregion
	}

	public class Terrain : Behaviour
	{
		private static readonly List<Terrain> s_terrains = new List<Terrain>();

		public TerrainData terrainData { get; set; }
		public bool castShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;

		public Terrain()
		{
			s_terrains.Add(this);
		}

		// The first enabled terrain on an active object.
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Terrain t in activeTerrains) return t;
				return null;
			}
		}

		public static Terrain[] activeTerrains
		{
			get
			{
				s_terrains.RemoveAll(t => t.m_destroyed);
				List<Terrain> result = new List<Terrain>();
				foreach (Terrain t in s_terrains)
				{
					if (t.m_enabled && (object)t.m_gameObject != null && t.m_gameObject.m_live && t.m_gameObject.activeInHierarchy) result.Add(t);
				}
				return result.ToArray();
			}
		}

		public Vector3 GetPosition() { return transform.position; }

		/// <summary>
		/// Does nothing here; in Unity it makes pending terrain changes take effect.
		/// </summary>
		public void Flush() { }
	}
}
