// Stand-in for the Edelweiss Decal System's decals object (Edelweiss.DecalSystem.Decals and the global DS_Decals), its uv
// rectangles and its mesh renderers: projected decals are kept as plain quads in a mesh under a DecalsMeshRenderer child,
// so the game can count and clear them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	[Serializable]
	public class UVRectangle
	{
		public string name = "";
		public Vector2 lowerLeftUV = Vector2.zero;
		public Vector2 upperRightUV = Vector2.one;

		public Vector2 Size { get { return upperRightUV - lowerLeftUV; } }
	}

	public class DecalsMeshRenderer : MonoBehaviour
	{
		private MeshFilter m_meshFilter;
		private MeshRenderer m_meshRenderer;

		public MeshFilter MeshFilter
		{
			get
			{
				if (m_meshFilter == null)
				{
					m_meshFilter = GetComponent<MeshFilter>();
					if (m_meshFilter == null) m_meshFilter = gameObject.AddComponent<MeshFilter>();
				}
				return m_meshFilter;
			}
		}

		public MeshRenderer MeshRenderer
		{
			get
			{
				if (m_meshRenderer == null)
				{
					m_meshRenderer = GetComponent<MeshRenderer>();
					if (m_meshRenderer == null) m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
				}
				return m_meshRenderer;
			}
		}
	}

	public class Decals : MonoBehaviour
	{
		public UVRectangle[] uvRectangles = new UVRectangle[0];
		public Material CurrentMaterial;

		[NonSerialized] private int m_decalCount;

		public Transform CachedTransform { get { return transform; } }

		// The renderers below this object (one is made by the first UpdateDecalsMeshes when there is none).
		public DecalsMeshRenderer[] DecalsMeshRenderers
		{
			get { return GetComponentsInChildren<DecalsMeshRenderer>(true); }
		}

		// Decals shown after the last UpdateDecalsMeshes.
		public int DecalCount { get { return m_decalCount; } }

		// Puts the decals mesh's projected quads into the first renderer's mesh.
		public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
		{
			if (decalsMesh == null) return;
			DecalsMeshRenderer[] renderers = DecalsMeshRenderers;
			DecalsMeshRenderer r;
			if (renderers.Length == 0)
			{
				GameObject child = new GameObject("Decals Mesh Renderer");
				child.transform.parent = transform;
				child.transform.localPosition = Vector3.zero;
				child.transform.localRotation = Quaternion.identity;
				child.transform.localScale = Vector3.one;
				child.layer = gameObject.layer;
				r = child.AddComponent<DecalsMeshRenderer>();
			}
			else r = renderers[0];
			Mesh mesh = r.MeshFilter.sharedMesh;
			if (mesh == null)
			{
				mesh = new Mesh();
				mesh.name = "Decals Mesh";
				r.MeshFilter.mesh = mesh;
			}
			decalsMesh.Fill(mesh);
			if (CurrentMaterial != null) r.MeshRenderer.sharedMaterial = CurrentMaterial;
			m_decalCount = decalsMesh.ProjectedCount;
		}
	}
}

public class DS_Decals : Edelweiss.DecalSystem.Decals
{
}
