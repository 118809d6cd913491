using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What the listening player sees of an enemy: a flat sector on the Hearing layer, as far and as wide as the enemy
	/// sees (only the hearing camera draws that layer). It shows while the player listens and the enemy is within the
	/// player's hearing range.
	/// </summary>
	[AddComponentMenu("CyroZo/AI/Hearing Object")]
	public class HearingObject : MonoBehaviour
	{
		public const int C_SECTOR_SEGMENTS = 16;

		// raised a little over the ground
		public float m_height = 0.05f;

		private Chr m_pOwner = null;
		private MeshFilter m_pMeshFilter = null;
		private Renderer m_pRenderer = null;
		private Mesh m_pMesh = null;

		private float m_pRadius = 0.0f;
		private float m_pAngle = 0.0f;

		#region MonoBehaviour
		protected virtual void Awake()
		{
			m_pOwner = GetComponentInParent<Chr>();
			m_pMeshFilter = GetComponent<MeshFilter>();
			m_pRenderer = GetComponent<Renderer>();

			if (Consts.L_HEARING >= 0)
			{
				gameObject.layer = Consts.L_HEARING;
			}

			SetShown(false);
		}

		protected virtual void LateUpdate()
		{
			HearingManager hearing = HearingManager.instance;
			SetShown(hearing != null && m_pOwner != null && !m_pOwner.isDead && hearing.CanHear(transform.position));
		}

		protected virtual void OnDestroy()
		{
			if (m_pMesh != null)
			{
				Destroy(m_pMesh);
			}
		}
		#endregion

		#region Methods
		// Takes the owner's present sight (distance and angle) and rebuilds the sector.
		public void UpdateSector()
		{
			if (m_pOwner == null)
			{
				m_pOwner = GetComponentInParent<Chr>();
			}

			if (m_pOwner == null)
			{
				return;
			}

			m_pRadius = m_pOwner.visionDistance;
			m_pAngle = Mathf.Clamp(m_pOwner.visionAngle, 0.0f, 360.0f);

			if (m_pMeshFilter == null)
			{
				return;
			}

			if (m_pMesh == null)
			{
				m_pMesh = new Mesh();
				m_pMesh.name = "HearingSector";
			}

			BuildSector(m_pMesh, m_pRadius, m_pAngle, m_height);
			m_pMeshFilter.mesh = m_pMesh;
		}

		// A fan around the local forward axis: the centre and C_SECTOR_SEGMENTS + 1 points on the arc.
		private static void BuildSector(Mesh mesh, float radius, float angle, float height)
		{
			int n = C_SECTOR_SEGMENTS;
			Vector3[] vertices = new Vector3[n + 2];
			int[] triangles = new int[n * 3];

			vertices[0] = new Vector3(0.0f, height, 0.0f);
			for (int i = 0; i <= n; ++i)
			{
				float a = (-angle * 0.5f + angle * i / n) * Mathf.Deg2Rad;
				vertices[i + 1] = new Vector3(Mathf.Sin(a) * radius, height, Mathf.Cos(a) * radius);
			}

			for (int i = 0; i < n; ++i)
			{
				triangles[i * 3] = 0;
				triangles[i * 3 + 1] = i + 1;
				triangles[i * 3 + 2] = i + 2;
			}

			mesh.Clear();
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}

		private void SetShown(bool v)
		{
			if (m_pRenderer != null && m_pRenderer.enabled != v)
			{
				m_pRenderer.enabled = v;
			}
		}
		#endregion

		#region Properties
		public float radius
		{
			get { return m_pRadius; }
		}

		public float angle
		{
			get { return m_pAngle; }
		}

		public bool isShown
		{
			get { return m_pRenderer != null && m_pRenderer.enabled; }
		}
		#endregion
	}
}
