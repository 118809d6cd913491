// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and TerrainCollider: the
// shapes the physics stand-in answers queries from. A box, capsule or mesh collider is an oriented box in its transform's
// space (a capsule by its bounding box, a mesh by its mesh's bounds, or a unit box when the mesh has no vertices); a sphere
// is a sphere; a terrain collider is the terrain's height field (flat unless heights were set). `bounds` is the world
// axis-aligned box of the shape. The world pose of a shape is cached until any transform or the shape's own size changes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		private PhysicMaterial m_sharedMaterial;
		[NonSerialized] private bool m_materialInstanced;

		[NonSerialized] private int m_stamp = int.MinValue;
		[NonSerialized] private Vector3 m_keyA, m_keyB;
		[NonSerialized] internal Matrix4x4 m_l2w, m_w2l;
		[NonSerialized] internal Bounds m_worldBounds;

		public bool isTrigger { get; set; }

		protected Collider()
		{
			PhysicsWorld.Register(this);
		}

		public bool enabled
		{
			get { return m_enabled; }
			set { SetEnabledState(value); }
		}

		// The Rigidbody this collider moves with: on its own object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.m_parent)
				{
					foreach (Component c in t.m_gameObject.m_components)
					{
						Rigidbody rb = c as Rigidbody;
						if ((object)rb != null && !rb.m_destroyed) return rb;
					}
				}
				return null;
			}
		}

		public PhysicMaterial sharedMaterial
		{
			get { return m_sharedMaterial; }
			set { m_sharedMaterial = value; m_materialInstanced = false; }
		}

		// As in Unity, the first read makes an instance of the shared material that belongs to this collider only.
		public PhysicMaterial material
		{
			get
			{
				if (!m_materialInstanced)
				{
					PhysicMaterial copy = new PhysicMaterial();
					if (m_sharedMaterial != null)
					{
						copy.dynamicFriction = m_sharedMaterial.dynamicFriction;
						copy.staticFriction = m_sharedMaterial.staticFriction;
						copy.bounciness = m_sharedMaterial.bounciness;
						copy.frictionCombine = m_sharedMaterial.frictionCombine;
						copy.bounceCombine = m_sharedMaterial.bounceCombine;
						copy.name = m_sharedMaterial.name + " (Instance)";
					}
					else copy.name = "Default (Instance)";
					m_sharedMaterial = copy;
					m_materialInstanced = true;
				}
				return m_sharedMaterial;
			}
			set { m_sharedMaterial = value; m_materialInstanced = value != null; }
		}

		public Bounds bounds { get { return WorldBounds; } }

		// The world bounds, from the cache.
		internal Bounds WorldBounds
		{
			get
			{
				Prepare();
				return m_worldBounds;
			}
		}

		// Brings the cached world matrices and bounds up to date.
		internal void Prepare()
		{
			Vector3 a, b;
			ShapeKey(out a, out b);
			int stamp = Transform.s_changeStamp;
			if (stamp == m_stamp && a.Equals(m_keyA) && b.Equals(m_keyB)) return;
			m_stamp = stamp;
			m_keyA = a;
			m_keyB = b;
			m_l2w = transform.localToWorldMatrix;
			m_w2l = m_l2w.inverse;
			m_worldBounds = ComputeWorldBounds();
		}

		// Two vectors that change whenever the shape's own parameters change.
		internal virtual void ShapeKey(out Vector3 a, out Vector3 b)
		{
			GetLocalBox(out a, out b);
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPoint(position);
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			bool inside;
			return ShapeClosestPoint(position, out inside);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float dist;
			Vector3 normal;
			if (!PhysicsWorld.IsActive(this) || !ShapeRaycast(ray.origin, ray.direction, maxDistance, 0f, out dist, out normal)) return false;
			hitInfo = new RaycastHit(this, ray.origin + ray.direction * dist, normal, dist);
			return true;
		}

		#region shape

		// The shape as a box in the transform's local space; the oriented-box queries below use it.
		internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.one;
		}

		// From the cached matrices (called by Prepare).
		internal virtual Bounds ComputeWorldBounds()
		{
			Vector3 c, s;
			GetLocalBox(out c, out s);
			Matrix4x4 m = m_l2w;
			Vector3 h = s * 0.5f;
			Vector3 wc = m.MultiplyPoint3x4(c);
			// Half extents of the transformed box: sum of the absolute transformed axes.
			Vector3 ax = m.MultiplyVector(new Vector3(h.x, 0f, 0f));
			Vector3 ay = m.MultiplyVector(new Vector3(0f, h.y, 0f));
			Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, h.z));
			Vector3 e = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(wc, e * 2f);
		}

		// Ray against the shape grown by `inflate` (a sphere cast); false when the origin is inside the shape.
		internal virtual bool ShapeRaycast(Vector3 origin, Vector3 direction, float maxDistance, float inflate, out float distance, out Vector3 normal)
		{
			Prepare();
			Vector3 c, s;
			GetLocalBox(out c, out s);
			Matrix4x4 l2w = m_l2w;
			Matrix4x4 w2l = m_w2l;
			Vector3 o = w2l.MultiplyPoint3x4(origin);
			Vector3 d = w2l.MultiplyVector(direction);
			Vector3 h = s * 0.5f;
			if (inflate > 0f)
			{
				Vector3 ls = l2w.lossyScale;
				h += new Vector3(inflate / Mathf.Max(Math.Abs(ls.x), 1e-6f), inflate / Mathf.Max(Math.Abs(ls.y), 1e-6f), inflate / Mathf.Max(Math.Abs(ls.z), 1e-6f));
			}
			int axis;
			float sign;
			if (!PhysicsWorld.RaySlab(o, d, c - h, c + h, maxDistance, out distance, out axis, out sign))
			{
				normal = Vector3.zero;
				return false;
			}
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			normal = w2l.transpose.MultiplyVector(n).normalized;
			return true;
		}

		// The point of the shape nearest to p (p itself when inside).
		internal virtual Vector3 ShapeClosestPoint(Vector3 p, out bool inside)
		{
			Prepare();
			Vector3 c, s;
			GetLocalBox(out c, out s);
			Matrix4x4 l2w = m_l2w;
			Vector3 lp = m_w2l.MultiplyPoint3x4(p);
			Vector3 lo = c - s * 0.5f, hi = c + s * 0.5f;
			Vector3 q = new Vector3(Mathf.Clamp(lp.x, lo.x, hi.x), Mathf.Clamp(lp.y, lo.y, hi.y), Mathf.Clamp(lp.z, lo.z, hi.z));
			inside = q == lp;
			return inside ? p : l2w.MultiplyPoint3x4(q);
		}

		#endregion
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		// Unity 4 name of size / 2.
		public Vector3 extents
		{
			get { return size * 0.5f; }
			set { size = value * 2f; }
		}

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		[NonSerialized] private Vector3 m_worldCenter;
		[NonSerialized] private float m_worldRadius;

		internal Vector3 WorldCenter { get { Prepare(); return m_worldCenter; } }

		internal float WorldRadius { get { Prepare(); return m_worldRadius; } }

		internal override void ShapeKey(out Vector3 a, out Vector3 b)
		{
			a = center;
			b = new Vector3(radius, 0f, 0f);
		}

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = Vector3.one * (Math.Abs(radius) * 2f);
		}

		internal override Bounds ComputeWorldBounds()
		{
			Vector3 s = m_l2w.lossyScale;
			m_worldCenter = m_l2w.MultiplyPoint3x4(center);
			m_worldRadius = Math.Abs(radius) * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(m_worldCenter, Vector3.one * (m_worldRadius * 2f));
		}

		internal override bool ShapeRaycast(Vector3 origin, Vector3 direction, float maxDistance, float inflate, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter;
			float r = WorldRadius + inflate;
			normal = Vector3.zero;
			distance = 0f;
			Vector3 d = direction.normalized;
			Vector3 m = origin - c;
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc < 0f) return false;	// starts inside
			float b = Vector3.Dot(m, d);
			if (b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) t = 0f;
			if (t > maxDistance) return false;
			distance = t;
			normal = (origin + d * t - c).normalized;
			return true;
		}

		internal override Vector3 ShapeClosestPoint(Vector3 p, out bool inside)
		{
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 v = p - c;
			inside = v.sqrMagnitude <= r * r;
			return inside ? p : c + v.normalized * r;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;	// 0 = x, 1 = y, 2 = z

		internal override void ShapeKey(out Vector3 a, out Vector3 b)
		{
			a = center;
			b = new Vector3(radius, height, direction);
		}

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			float d = Math.Abs(radius) * 2f;
			s = new Vector3(d, d, d);
			int axis = direction < 0 || direction > 2 ? 1 : direction;
			s[axis] = Mathf.Max(Math.Abs(height), d);
		}
	}

	public class MeshCollider : Collider
	{
		private Mesh m_sharedMesh;

		// Unset, it is the MeshFilter's mesh, as Unity assigns it when the collider is added.
		public Mesh sharedMesh
		{
			get
			{
				if (m_sharedMesh == null && (object)m_gameObject != null)
				{
					MeshFilter f = m_gameObject.GetComponent<MeshFilter>();
					if ((object)f != null) return f.sharedMesh;
				}
				return m_sharedMesh;
			}
			set { m_sharedMesh = value; }
		}

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			Mesh m = sharedMesh;
			if (m != null && m.bounds.size.sqrMagnitude > 0f)
			{
				c = m.bounds.center;
				s = m.bounds.size;
				return;
			}
			c = Vector3.zero;
			s = Vector3.one;
		}
	}

	public class TerrainCollider : Collider
	{
		private TerrainData m_terrainData;
		private static TerrainData s_defaultData;

		public TerrainData terrainData
		{
			get
			{
				if (m_terrainData != null) return m_terrainData;
				if ((object)m_gameObject != null)
				{
					Terrain t = m_gameObject.GetComponent<Terrain>();
					if ((object)t != null && t.terrainData != null) return t.terrainData;
				}
				return null;
			}
			set { m_terrainData = value; }
		}

		// The data the collider answers from: its own, its Terrain's, or a flat default field.
		internal TerrainData Data
		{
			get
			{
				TerrainData d = terrainData;
				if (d != null) return d;
				if (s_defaultData == null) s_defaultData = new TerrainData();
				return s_defaultData;
			}
		}

		internal Vector3 Origin { get { Prepare(); return m_l2w.MultiplyPoint3x4(Vector3.zero); } }

		internal override void ShapeKey(out Vector3 a, out Vector3 b)
		{
			TerrainData d = Data;
			a = d.size;
			b = new Vector3(d.heightmapResolution, d.m_version, d.GetInstanceID());
		}

		// World height of the surface at x/z, or NaN outside the field.
		internal float SurfaceHeight(float x, float z)
		{
			TerrainData d = Data;
			Vector3 o = Origin;
			Vector3 size = d.size;
			float u = size.x > 0f ? (x - o.x) / size.x : -1f;
			float v = size.z > 0f ? (z - o.z) / size.z : -1f;
			if (u < 0f || u > 1f || v < 0f || v > 1f) return float.NaN;
			return o.y + d.GetInterpolatedHeight(u, v);
		}

		internal override Bounds ComputeWorldBounds()
		{
			TerrainData d = Data;
			Vector3 o = m_l2w.MultiplyPoint3x4(Vector3.zero);
			float lo, hi;
			d.HeightRange(out lo, out hi);
			Vector3 min = new Vector3(o.x, o.y + lo, o.z);
			Vector3 max = new Vector3(o.x + d.size.x, o.y + hi, o.z + d.size.z);
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			return b;
		}

		// The height field is one-sided: rays from below the surface pass through.
		internal override bool ShapeRaycast(Vector3 origin, Vector3 direction, float maxDistance, float inflate, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.up;
			Vector3 d = direction.normalized;
			Bounds b = WorldBounds;
			b.Expand(new Vector3(0f, 2f * inflate + 0.002f, 0f));
			float enter, exit;
			if (!PhysicsWorld.RayBox(origin, d, b.min, b.max, out enter, out exit)) return false;
			if (enter < 0f) enter = 0f;
			if (exit > maxDistance) exit = maxDistance;
			if (enter > exit) return false;
			float h0 = SurfaceHeight(origin.x + d.x * enter, origin.z + d.z * enter);
			if (!float.IsNaN(h0) && origin.y + d.y * enter - inflate < h0 - 1e-4f && enter == 0f) return false;	// starts below
			TerrainData data = Data;
			float step = Mathf.Max(0.05f, Mathf.Min(data.CellSize, 1f) * 0.5f);
			float prevT = enter;
			float prevGap = Gap(origin, d, enter, inflate);
			for (float t = enter + step; ; t += step)
			{
				if (t > exit) t = exit;
				float gap = Gap(origin, d, t, inflate);
				if (!float.IsNaN(prevGap) && !float.IsNaN(gap) && prevGap >= 0f && gap <= 0f)
				{
					float a = prevT, z = t;
					for (int i = 0; i < 24; i++)
					{
						float mid = (a + z) * 0.5f;
						if (Gap(origin, d, mid, inflate) > 0f) a = mid; else z = mid;
					}
					distance = z;
					Vector3 p = origin + d * z;
					normal = data.GetInterpolatedNormalAt(p - Origin);
					return true;
				}
				prevT = t;
				prevGap = gap;
				if (t >= exit) break;
			}
			return false;
		}

		private float Gap(Vector3 origin, Vector3 d, float t, float inflate)
		{
			Vector3 p = origin + d * t;
			float h = SurfaceHeight(p.x, p.z);
			return float.IsNaN(h) ? float.NaN : p.y - inflate - h;
		}

		internal override Vector3 ShapeClosestPoint(Vector3 p, out bool inside)
		{
			float h = SurfaceHeight(p.x, p.z);
			if (!float.IsNaN(h))
			{
				inside = p.y <= h;
				return inside ? p : new Vector3(p.x, h, p.z);
			}
			inside = false;
			return WorldBounds.ClosestPoint(p);
		}
	}
}
