// Stand-in for the Edelweiss Decal System's Edelweiss.DecalSystem.DecalsMesh, DecalsMeshCutter, DecalProjector and
// ProjectorRotationUtility: projectors are kept in order; adding a terrain or mesh projects the last added projector (a quad
// of its width and length at its position, in the decals object's space); removing a projector drops its quad.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DecalProjector
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Scale;
		public float CullingAngle;
		public float MeshOffset;
		public int UV1RectangleIndex;
		public int UV2RectangleIndex;

		internal DecalsMesh m_owner;
		internal Vector3[] m_quad;	// projected: 4 vertices in the decals object's space

		public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
		{
			Position = position;
			Rotation = rotation;
			Scale = scale;
			CullingAngle = cullingAngle;
			MeshOffset = meshOffset;
			UV1RectangleIndex = uv1RectangleIndex;
			UV2RectangleIndex = uv2RectangleIndex;
		}

		public DecalsMesh DecalsMesh { get { return m_owner; } }

		// The projector's box in the world: width Scale.x, depth Scale.y along its projection (local down), length Scale.z.
		public Bounds WorldBounds
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(Position, Rotation, Scale);
				Bounds b = new Bounds(m.MultiplyPoint3x4(new Vector3(-0.5f, -1f, -0.5f)), Vector3.zero);
				for (int i = 1; i < 8; i++) b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -1f : 0f, (i & 4) == 0 ? -0.5f : 0.5f)));
				return b;
			}
		}

		public Matrix4x4 ProjectorToWorldMatrix { get { return Matrix4x4.TRS(Position, Rotation, Scale); } }
	}

	public class DecalsMesh
	{
		private readonly Decals m_decals;
		private readonly List<DecalProjector> m_projectors = new List<DecalProjector>();

		public DecalsMesh(Decals decals)
		{
			m_decals = decals;
		}

		public Decals Decals { get { return m_decals; } }

		public DecalProjector ActiveProjector { get { return m_projectors.Count > 0 ? m_projectors[m_projectors.Count - 1] : null; } }

		public int ProjectedCount
		{
			get
			{
				int n = 0;
				foreach (DecalProjector p in m_projectors)
				{
					if (p.m_quad != null) n++;
				}
				return n;
			}
		}

		public void AddProjector(DecalProjector projector)
		{
			if (projector == null || m_projectors.Contains(projector)) return;
			if (projector.m_owner != null && projector.m_owner != this) projector.m_owner.RemoveProjector(projector);
			projector.m_owner = this;
			m_projectors.Add(projector);
		}

		public void RemoveProjector(DecalProjector projector)
		{
			if (projector == null || !m_projectors.Remove(projector)) return;
			projector.m_owner = null;
			projector.m_quad = null;
		}

		public void ClearAll()
		{
			foreach (DecalProjector p in m_projectors)
			{
				p.m_owner = null;
				p.m_quad = null;
			}
			m_projectors.Clear();
		}

		// Projects the active projector onto a terrain (terrainToDecalsMatrix: terrain space to the decals object's space).
		public void Add(Terrain terrain, Matrix4x4 terrainToDecalsMatrix)
		{
			// The terrain and the matrix are ignored and only a flat quad is made, where the
			// library builds decal triangles from the terrain surface.
			Project();
		}

		// Projects the active projector onto a mesh.
		public void Add(Mesh mesh, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix)
		{
			Project();
		}

		public void OffsetActiveProjectorVertices()
		{
			DecalProjector p = ActiveProjector;
			if (p == null || p.m_quad == null) return;
			Vector3 up = WorldToDecals().MultiplyVector(p.Rotation * Vector3.up).normalized * p.MeshOffset;
			for (int i = 0; i < p.m_quad.Length; i++) p.m_quad[i] += up;
		}

		private Matrix4x4 WorldToDecals()
		{
			return m_decals != null ? m_decals.CachedTransform.worldToLocalMatrix : Matrix4x4.identity;
		}

		private void Project()
		{
			DecalProjector p = ActiveProjector;
			if (p == null) return;
			Matrix4x4 toDecals = WorldToDecals() * p.ProjectorToWorldMatrix;
			p.m_quad = new Vector3[]
			{
				toDecals.MultiplyPoint3x4(new Vector3(-0.5f, 0f, -0.5f)),
				toDecals.MultiplyPoint3x4(new Vector3(-0.5f, 0f, 0.5f)),
				toDecals.MultiplyPoint3x4(new Vector3(0.5f, 0f, 0.5f)),
				toDecals.MultiplyPoint3x4(new Vector3(0.5f, 0f, -0.5f))
			};
		}

		// The projected quads as one mesh, with each projector's uv rectangle.
		internal void Fill(Mesh mesh)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> triangles = new List<int>();
			UVRectangle[] rects = m_decals != null ? m_decals.uvRectangles : null;
			foreach (DecalProjector p in m_projectors)
			{
				if (p.m_quad == null) continue;
				int b = vertices.Count;
				vertices.AddRange(p.m_quad);
				UVRectangle r = rects != null && p.UV1RectangleIndex >= 0 && p.UV1RectangleIndex < rects.Length ? rects[p.UV1RectangleIndex] : null;
				Vector2 lo = r != null ? r.lowerLeftUV : Vector2.zero, hi = r != null ? r.upperRightUV : Vector2.one;
				uvs.Add(new Vector2(lo.x, lo.y));
				uvs.Add(new Vector2(lo.x, hi.y));
				uvs.Add(new Vector2(hi.x, hi.y));
				uvs.Add(new Vector2(hi.x, lo.y));
				triangles.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
			}
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = triangles.ToArray();
		}
	}

	public class DecalsMeshCutter
	{
		// The quads need no cutting.
		public void CutDecalsPlanes(DecalsMesh decalsMesh) { }
	}

	public static class ProjectorRotationUtility
	{
		// A projector projects along its local down axis; its local forward is `upward`.
		public static Quaternion ProjectorRotation(Vector3 forward, Vector3 upward)
		{
			return Quaternion.LookRotation(upward, -forward);
		}
	}
}
