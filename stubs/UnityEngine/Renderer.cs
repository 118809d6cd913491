// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, LineRenderer and SkinQuality: nothing
// is drawn; they keep their materials (the first read of `material`/`materials` makes this renderer's own copies, as
// Unity does), their switches and their vertices. `bounds` is the world box of the object's mesh (a unit box when the mesh
// has no vertices); isVisible means enabled on an active object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only Auto is defined in this stub, whereas Unity's SkinQuality also has Bone1, Bone2 and
	/// Bone4.
	/// </summary>
	public enum SkinQuality
	{
		Auto = 0
	}

	public class Renderer : Component
	{
		private Material[] m_sharedMaterials = new Material[0];
		[NonSerialized] private bool[] m_instanced = new bool[0];	// a copy's material is not this renderer's own

		public bool enabled
		{
			get { return m_enabled; }
			set { SetEnabledState(value); }
		}

		public bool castShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;

		public bool isVisible
		{
			get { return m_enabled && !m_destroyed && (object)m_gameObject != null && m_gameObject.m_live && m_gameObject.activeInHierarchy; }
		}

		public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
		public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }

		#region materials

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
				Sync();
				m_sharedMaterials[0] = value;
				m_instanced[0] = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set
			{
				m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_instanced = new bool[m_sharedMaterials.Length];
			}
		}

		public Material material
		{
			get
			{
				if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
				return Instance(0);
			}
			set
			{
				if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
				Sync();
				m_sharedMaterials[0] = value;
				m_instanced[0] = value != null;
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_sharedMaterials.Length];
				for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
				return result;
			}
			set
			{
				m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_instanced = new bool[m_sharedMaterials.Length];
				for (int i = 0; i < m_instanced.Length; i++) m_instanced[i] = m_sharedMaterials[i] != null;
			}
		}

		private void Sync()
		{
			if (m_instanced == null) m_instanced = new bool[0];
			if (m_instanced.Length != m_sharedMaterials.Length) Array.Resize(ref m_instanced, m_sharedMaterials.Length);
		}

		// This renderer's own copy of slot i ("<name> (Instance)"); an empty slot gets a default material.
		private Material Instance(int i)
		{
			Sync();
			if (m_instanced[i] && m_sharedMaterials[i] != null) return m_sharedMaterials[i];
			Material src = m_sharedMaterials[i];
			Material copy = src != null ? new Material(src) : new Material(Shader.Find("Diffuse"));
			copy.name = (src != null ? src.name : "Default-Diffuse") + " (Instance)";
			m_sharedMaterials[i] = copy;
			m_instanced[i] = true;
			return copy;
		}

		#endregion

		public Bounds bounds { get { return ComputeWorldBounds(); } }

		internal virtual Bounds LocalBounds()
		{
			MeshFilter f = (object)m_gameObject == null ? null : m_gameObject.GetComponent<MeshFilter>();
			Mesh m = (object)f == null ? null : f.sharedMesh;
			if (m != null && m.bounds.size.sqrMagnitude > 0f) return m.bounds;
			return new Bounds(Vector3.zero, Vector3.one);
		}

		internal virtual Bounds ComputeWorldBounds()
		{
			Bounds lb = LocalBounds();
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 h = lb.extents;
			Vector3 ax = m.MultiplyVector(new Vector3(h.x, 0f, 0f));
			Vector3 ay = m.MultiplyVector(new Vector3(0f, h.y, 0f));
			Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, h.z));
			Vector3 e = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(m.MultiplyPoint3x4(lb.center), e * 2f);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public SkinQuality quality { get; set; }
		public Bounds localBounds { get; set; }

		internal override Bounds LocalBounds()
		{
			if (localBounds.size.sqrMagnitude > 0f) return localBounds;
			if (sharedMesh != null && sharedMesh.bounds.size.sqrMagnitude > 0f) return sharedMesh.bounds;
			return new Bounds(Vector3.zero, Vector3.one);
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_sharedMesh;
		[NonSerialized] private bool m_instanced;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set { m_sharedMesh = value; m_instanced = false; }
		}

		// As in Unity, the first read makes this filter's own copy of the shared mesh (an empty mesh when none).
		public Mesh mesh
		{
			get
			{
				if (!m_instanced || m_sharedMesh == null)
				{
					Mesh copy = new Mesh();
					if (m_sharedMesh != null)
					{
						copy.vertices = m_sharedMesh.vertices;
						copy.triangles = (int[])m_sharedMesh.triangles.Clone();
						copy.normals = (Vector3[])m_sharedMesh.normals.Clone();
						copy.uv = (Vector2[])m_sharedMesh.uv.Clone();
						copy.colors = (Color[])m_sharedMesh.colors.Clone();
						copy.bounds = m_sharedMesh.bounds;
						copy.isReadable = m_sharedMesh.isReadable;
						copy.name = m_sharedMesh.name + " Instance";
					}
					m_sharedMesh = copy;
					m_instanced = true;
				}
				return m_sharedMesh;
			}
			set { m_sharedMesh = value; m_instanced = value != null; }
		}
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] m_positions = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		/// <summary>
		/// startColor can't be set from outside in this stub and stays white, unlike Unity, where
		/// LineRenderer.startColor has a public setter.
		/// </summary>
		public Color startColor { get; private set; } = Color.white;

		public int positionCount
		{
			get { return m_positions.Length; }
			set { SetVertexCount(value); }
		}

		public void SetVertexCount(int count)
		{
			if (count < 0) count = 0;
			Array.Resize(ref m_positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!", this);
				return;
			}
			m_positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return index >= 0 && index < m_positions.Length ? m_positions[index] : Vector3.zero;
		}

		internal override Bounds ComputeWorldBounds()
		{
			if (!useWorldSpace) return base.ComputeWorldBounds();
			return LocalBounds();
		}

		internal override Bounds LocalBounds()
		{
			if (m_positions.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Bounds b = new Bounds(m_positions[0], Vector3.zero);
			foreach (Vector3 p in m_positions) b.Encapsulate(p);
			return b;
		}
	}
}
