// Stand-in for UnityEngine.Mesh: vertex data kept in memory (nothing drawn); bounds computed from the vertices.
namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public bool isReadable { get; set; } = true;

		public void Clear()
		{
			m_vertices = new Vector3[0];
			triangles = new int[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>
		/// This is empty in this stub, so normals stay as they are. Unity computes them from the
		/// vertices and triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}
}
