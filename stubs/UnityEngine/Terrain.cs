// Stand-in for UnityEngine.Terrain, TerrainData and SplatPrototype: a height field (flat at the terrain's position until
// heights are set) that answers SampleHeight and the terrain collider; splat maps are kept (layer 0 full until set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class SplatPrototype
	{
		public Texture2D texture;
		public Texture2D normalMap;
		public Vector2 tileSize = new Vector2(15f, 15f);
		public Vector2 tileOffset = Vector2.zero;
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

		public int heightmapWidth { get { return m_heightmapResolution; } }
		public int heightmapHeight { get { return m_heightmapResolution; } }

		public Vector3 heightmapScale
		{
			get { return new Vector3(size.x / (m_heightmapResolution - 1), size.y, size.z / (m_heightmapResolution - 1)); }
		}

		public int baseMapResolution { get; set; } = 1024;
		public int detailWidth { get; private set; } = 1024;
		public int detailHeight { get; private set; } = 1024;
		public float wavingGrassStrength { get; set; } = 0.5f;
		public float wavingGrassAmount { get; set; } = 0.5f;
		public float wavingGrassSpeed { get; set; } = 0.5f;
		public Color wavingGrassTint { get; set; } = new Color(0.7f, 0.6f, 0.5f, 1f);

		#region heights

		public float GetHeight(int x, int y)
		{
			if (m_heights == null) return 0f;
			x = Math.Max(0, Math.Min(m_heightmapResolution - 1, x));
			y = Math.Max(0, Math.Min(m_heightmapResolution - 1, y));
			return m_heights[y, x] * size.y;
		}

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

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			if (heights == null) return;
			m_version++;
			if (m_heights == null) m_heights = new float[m_heightmapResolution, m_heightmapResolution];
			int h = heights.GetLength(0), w = heights.GetLength(1);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int sx = xBase + x, sy = yBase + y;
					if (sx >= 0 && sy >= 0 && sx < m_heightmapResolution && sy < m_heightmapResolution) m_heights[sy, sx] = Mathf.Clamp01(heights[y, x]);
				}
			}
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

		public float GetSteepness(float x, float y)
		{
			return Vector3.Angle(Vector3.up, GetInterpolatedNormal(x, y));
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

		public SplatPrototype[] splatPrototypes
		{
			get { return (SplatPrototype[])m_splats.Clone(); }
			set { m_splats = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone(); m_alphamaps = null; }
		}

		public int alphamapLayers { get { return Math.Max(1, m_splats.Length); } }

		public int alphamapResolution
		{
			get { return m_alphamapResolution; }
			set
			{
				int r = Math.Max(16, Math.Min(2048, value));
				if (r == m_alphamapResolution) return;
				m_alphamapResolution = r;
				m_alphamaps = null;
			}
		}

		public int alphamapWidth { get { return m_alphamapResolution; } }
		public int alphamapHeight { get { return m_alphamapResolution; } }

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

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			if (map == null) return;
			int layers = alphamapLayers;
			if (m_alphamaps == null)
			{
				m_alphamaps = new float[m_alphamapResolution, m_alphamapResolution, layers];
				for (int j = 0; j < m_alphamapResolution; j++)
					for (int i = 0; i < m_alphamapResolution; i++) m_alphamaps[j, i, 0] = 1f;
			}
			int h = map.GetLength(0), w = map.GetLength(1), l = Math.Min(layers, map.GetLength(2));
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					int sx = x + i, sy = y + j;
					if (sx < 0 || sy < 0 || sx >= m_alphamapResolution || sy >= m_alphamapResolution) continue;
					for (int k = 0; k < l; k++) m_alphamaps[sy, sx, k] = map[j, i, k];
				}
			}
		}

		public void RefreshPrototypes() { }

		#endregion
	}

	public class Terrain : Behaviour
	{
		private static readonly List<Terrain> s_terrains = new List<Terrain>();

		public TerrainData terrainData { get; set; }
		public float heightmapPixelError { get; set; } = 5f;
		public int heightmapMaximumLOD { get; set; }
		public float basemapDistance { get; set; } = 1000f;
		public bool castShadows { get; set; } = true;
		public float treeDistance { get; set; } = 5000f;
		public float treeBillboardDistance { get; set; } = 50f;
		public float treeCrossFadeLength { get; set; } = 5f;
		public int treeMaximumFullLODCount { get; set; } = 50;
		public float detailObjectDistance { get; set; } = 80f;
		public float detailObjectDensity { get; set; } = 1f;
		public int lightmapIndex { get; set; } = -1;
		public Material materialTemplate { get; set; }
		public bool drawTreesAndFoliage { get; set; } = true;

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

		// The surface height at the world position's x/z, above the terrain's own height (as Unity answers it).
		public float SampleHeight(Vector3 worldPosition)
		{
			TerrainData d = terrainData;
			if (d == null) return 0f;
			Vector3 o = transform.position;
			float u = d.size.x > 0f ? (worldPosition.x - o.x) / d.size.x : 0f;
			float v = d.size.z > 0f ? (worldPosition.z - o.z) / d.size.z : 0f;
			return d.GetInterpolatedHeight(Mathf.Clamp01(u), Mathf.Clamp01(v));
		}

		public void Flush() { }

		public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom) { }

		public void ApplyDelayedHeightmapModification() { }

		public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
		{
			GameObject go = new GameObject("Terrain");
			Terrain t = go.AddComponent<Terrain>();
			t.terrainData = assignTerrain;
			TerrainCollider c = go.AddComponent<TerrainCollider>();
			c.terrainData = assignTerrain;
			return go;
		}
	}
}
