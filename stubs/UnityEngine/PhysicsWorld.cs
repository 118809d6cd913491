// The physics stand-in's world (no Unity counterpart): the registry of colliders and bodies, the shape queries behind
// Physics.*, the fixed-step work (bodies integrate gravity and velocity and stop at other colliders; trigger pairs send
// OnTriggerEnter/Stay/Exit), the box sweep that CharacterController.Move and the bodies share, and a body's push out of
// what it overlaps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		private const float C_EPS = 1e-4f;

		private static readonly List<Collider> s_colliders = new List<Collider>();
		private static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
		private static readonly Dictionary<long, TriggerPair> s_triggerPairs = new Dictionary<long, TriggerPair>();
		private static readonly HashSet<long> s_ignoredPairs = new HashSet<long>();
		private static readonly int[] s_layerMatrix = new int[32];	// bit j of [i]: layers i and j do not collide

		private class TriggerPair
		{
			public Collider trigger;
			public Collider other;
			public int step;
		}

		private static int s_step;

		static PhysicsWorld()
		{
			EngineLoop.onFixedStep += FixedStep;
			EngineLoop.onReset += Reset;
		}

		internal static void Register(Collider c)
		{
			s_colliders.Add(c);
		}

		internal static void Register(Rigidbody b)
		{
			s_bodies.Add(b);
		}

		private static void Reset()
		{
			s_colliders.RemoveAll(c => c.m_destroyed || ((object)c.m_gameObject != null && c.m_gameObject.m_live));
			s_bodies.RemoveAll(b => b.m_destroyed || ((object)b.m_gameObject != null && b.m_gameObject.m_live));
			s_triggerPairs.Clear();
			s_ignoredPairs.Clear();
			Array.Clear(s_layerMatrix, 0, s_layerMatrix.Length);
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
		}

		#region registry

		// Live, active in the hierarchy and enabled.
		internal static bool IsActive(Collider c)
		{
			if ((object)c == null || c.m_destroyed || !c.m_enabled) return false;
			GameObject go = c.m_gameObject;
			return (object)go != null && go.m_live && go.activeInHierarchy;
		}

		// The colliders that take part now, in creation order (destroyed ones are dropped from the registry).
		internal static List<Collider> ActiveColliders()
		{
			List<Collider> result = new List<Collider>(s_colliders.Count);
			bool dead = false;
			foreach (Collider c in s_colliders)
			{
				if (c.m_destroyed) { dead = true; continue; }
				if (IsActive(c)) result.Add(c);
			}
			if (dead) s_colliders.RemoveAll(c => c.m_destroyed);
			return result;
		}

		private static bool InMask(Collider c, int mask)
		{
			return (mask & (1 << c.m_gameObject.layer)) != 0;
		}

		private static long PairKey(Object a, Object b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { long t = x; x = y; y = t; }
			return (x << 32) ^ (y & 0xffffffffL);
		}

		internal static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if ((object)a == null || (object)b == null) return;
			long k = PairKey(a, b);
			if (ignore) s_ignoredPairs.Add(k); else s_ignoredPairs.Remove(k);
		}

		internal static bool IsIgnored(Collider a, Collider b)
		{
			return s_ignoredPairs.Count > 0 && s_ignoredPairs.Contains(PairKey(a, b));
		}

		internal static void IgnoreLayerCollision(int a, int b, bool ignore)
		{
			if (a < 0 || a > 31 || b < 0 || b > 31) return;
			if (ignore) { s_layerMatrix[a] |= 1 << b; s_layerMatrix[b] |= 1 << a; }
			else { s_layerMatrix[a] &= ~(1 << b); s_layerMatrix[b] &= ~(1 << a); }
		}

		internal static bool GetIgnoreLayerCollision(int a, int b)
		{
			if (a < 0 || a > 31 || b < 0 || b > 31) return false;
			return (s_layerMatrix[a] & (1 << b)) != 0;
		}

		// Whether the two colliders may touch at all (layer matrix, IgnoreCollision).
		internal static bool MayCollide(Collider a, Collider b)
		{
			return !GetIgnoreLayerCollision(a.m_gameObject.layer, b.m_gameObject.layer) && !IsIgnored(a, b);
		}

		#endregion

		#region geometry

		// Slab test of origin + t*dir against [lo,hi]. False when the origin is inside, the box is behind, or farther than
		// maxDistance. axis/sign name the entered face.
		internal static bool RaySlab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, float maxDistance, out float distance, out int axis, out float sign)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			axis = 0;
			sign = 0f;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (float.IsNegativeInfinity(tmin) || tmin < 0f || tmax < 0f) return false;
			if (tmin > maxDistance) return false;
			distance = tmin;
			return true;
		}

		// Entry and exit of a line through an axis-aligned box (entry negative when the origin is inside).
		internal static bool RayBox(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float enter, out float exit)
		{
			enter = float.NegativeInfinity;
			exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > enter) enter = t1;
				if (t2 < exit) exit = t2;
				if (enter > exit) return false;
			}
			return exit >= 0f;
		}

		// Quick test of the ray against the collider's world box (grown by inflate).
		private static bool MayHit(Collider c, Vector3 origin, Vector3 dir, float maxDistance, float inflate)
		{
			Bounds b = c.WorldBounds;
			Vector3 lo = b.min, hi = b.max;
			if (inflate > 0f)
			{
				Vector3 e = new Vector3(inflate, inflate, inflate) * 1.01f;
				lo -= e;
				hi += e;
			}
			float enter, exit;
			if (!RayBox(origin, dir, lo, hi, out enter, out exit)) return false;
			return enter <= maxDistance + 1e-4f;
		}

		internal static float ShapeDistance(Collider c, Vector3 p)
		{
			bool inside;
			Vector3 q = c.ShapeClosestPoint(p, out inside);
			return inside ? 0f : (q - p).magnitude;
		}

		#endregion

		#region queries

		internal static bool RaycastFirst(Vector3 origin, Vector3 direction, float maxDistance, int mask, float inflate, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float len = direction.magnitude;
			if (len < 1e-12f || maxDistance < 0f || float.IsNaN(maxDistance)) return false;
			Vector3 dir = direction / len;
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in ActiveColliders())
			{
				if (!InMask(c, mask) || !MayHit(c, origin, dir, best, inflate)) continue;
				float dist;
				Vector3 normal;
				if (!c.ShapeRaycast(origin, dir, best, inflate, out dist, out normal)) continue;
				if (found && dist >= best) continue;
				found = true;
				best = dist;
				hit = new RaycastHit(c, origin + dir * dist - normal * inflate, normal, dist);
			}
			return found;
		}

		internal static RaycastHit[] RaycastEvery(Vector3 origin, Vector3 direction, float maxDistance, int mask, float inflate)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float len = direction.magnitude;
			if (len < 1e-12f || maxDistance < 0f || float.IsNaN(maxDistance)) return hits.ToArray();
			Vector3 dir = direction / len;
			foreach (Collider c in ActiveColliders())
			{
				if (!InMask(c, mask) || !MayHit(c, origin, dir, maxDistance, inflate)) continue;
				float dist;
				Vector3 normal;
				if (!c.ShapeRaycast(origin, dir, maxDistance, inflate, out dist, out normal)) continue;
				hits.Add(new RaycastHit(c, origin + dir * dist - normal * inflate, normal, dist));
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		internal static Collider[] OverlapSphere(Vector3 center, float radius, int mask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in ActiveColliders())
			{
				if (!InMask(c, mask) || c.WorldBounds.SqrDistance(center) > radius * radius) continue;
				if (ShapeDistance(c, center) <= radius) result.Add(c);
			}
			return result.ToArray();
		}

		// A capsule as spheres along its axis, spaced at most half a radius apart.
		internal static Collider[] OverlapCapsule(Vector3 start, Vector3 end, float radius, int mask)
		{
			List<Collider> result = new List<Collider>();
			float len = (end - start).magnitude;
			// Unity tests the exact capsule, but this stub tests only n+1 sample spheres with n
			// capped at 64. For a capsule of length 100 and radius 0.5, n is min(64, 200) = 64, so
			// the samples sit about 1.56 apart and a thin collider between two of them is missed.
			int n = radius > 0f ? Math.Min(64, (int)Math.Ceiling(len / Math.Max(radius * 0.5f, 1e-3f))) : 1;
			if (n < 1) n = 1;
			Bounds reach = new Bounds(start, Vector3.zero);
			reach.Encapsulate(end);
			reach.Expand(radius * 2f);
			foreach (Collider c in ActiveColliders())
			{
				if (!InMask(c, mask) || !c.WorldBounds.Intersects(reach)) continue;
				for (int i = 0; i <= n; i++)
				{
					Vector3 p = Vector3.Lerp(start, end, (float)i / n);
					if (ShapeDistance(c, p) <= radius) { result.Add(c); break; }
				}
			}
			return result.ToArray();
		}

		#endregion

		#region sweep

		internal struct SweepHit
		{
			public Collider collider;
			public Vector3 point;
			public Vector3 normal;
		}

		private struct Obstacle
		{
			public Collider collider;
			public Bounds box;
			public TerrainCollider terrain;
		}

		// Moves an axis-aligned box by delta, x and z first and y last, stopping at the non-trigger colliders that
		// `blocks` accepts; boxes it already overlaps do not stop it (it can walk out of them). A terrain collider stops
		// it at its surface from above and lifts it when it walks into a slope. A blocked horizontal move steps up by
		// stepOffset when the obstacle is that low. Returns the movement done.
		internal static Vector3 SweepBox(Bounds box, Vector3 delta, float stepOffset, Func<Collider, bool> blocks, out CollisionFlags flags, List<SweepHit> hits)
		{
			// Unity's CharacterController sweeps a capsule, but this stub sweeps an axis-aligned
			// box one axis at a time. Its edges are square, so they do not glide over corners or
			// ledges the way a capsule's rounded ends do.
			flags = CollisionFlags.None;
			Bounds area = box;
			area.Encapsulate(new Bounds(box.center + delta, box.size));
			area.Expand(stepOffset * 2f + 0.1f);
			List<Obstacle> obstacles = new List<Obstacle>();
			foreach (Collider c in ActiveColliders())
			{
				if (c.isTrigger || !blocks(c)) continue;
				Bounds b = c.WorldBounds;
				if (!b.Intersects(area)) continue;
				Obstacle o;
				o.collider = c;
				o.box = b;
				o.terrain = c as TerrainCollider;
				if ((object)o.terrain == null && Overlaps(b, box)) continue;
				obstacles.Add(o);
			}

			Vector3 start = box.center;
			float pendingDown = 0f;
			for (int pass = 0; pass < 2; pass++)
			{
				int axis = pass == 0 ? 0 : 2;
				float want = delta[axis];
				if (Math.Abs(want) < 1e-9f) continue;
				SweepHit h;
				float done = MoveAxis(ref box, axis, want, obstacles, out h);
				if (Math.Abs(done - want) > 1e-6f && stepOffset > 0f && (object)h.collider != null && !(h.collider is TerrainCollider))
				{
					// Step up onto a low obstacle.
					Bounds lifted = box;
					SweepHit up;
					float rise = MoveAxis(ref lifted, 1, stepOffset, obstacles, out up);
					if (rise > 1e-4f)
					{
						SweepHit liftedHit;
						float liftedDone = MoveAxis(ref lifted, axis, want - done, obstacles, out liftedHit);
						if (Math.Abs(liftedDone) > 1e-4f)
						{
							box = lifted;
							pendingDown += rise;
							h = liftedHit;
							done += liftedDone;
						}
					}
				}
				if (Math.Abs(done - want) > 1e-6f && (object)h.collider != null)
				{
					flags |= CollisionFlags.Sides;
					if (hits != null) hits.Add(h);
				}
				LiftOntoTerrain(ref box, obstacles);
			}

			float wantY = delta.y - pendingDown;
			if (Math.Abs(wantY) > 1e-9f)
			{
				SweepHit h;
				float done = MoveAxis(ref box, 1, wantY, obstacles, out h);
				if (Math.Abs(done - wantY) > 1e-6f && (object)h.collider != null)
				{
					flags |= wantY < 0f ? CollisionFlags.Below : CollisionFlags.Above;
					if (hits != null) hits.Add(h);
				}
			}
			if (LiftOntoTerrain(ref box, obstacles)) flags |= CollisionFlags.Below;
			return box.center - start;
		}

		// The shortest way out of the non-trigger colliders that `blocks` accepts and the box overlaps, one after another
		// (a body is pushed out of what it has sunk into, and then rests on it); a terrain lifts it in the sweep.
		internal static Vector3 PushOut(Bounds box, Func<Collider, bool> blocks)
		{
			Vector3 start = box.center;
			foreach (Collider c in ActiveColliders())
			{
				Bounds b = c.WorldBounds;
				if (c.isTrigger || c is TerrainCollider || !blocks(c) || !Overlaps(b, box)) continue;
				Vector3 push = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					float up = b.max[i] - box.min[i], down = b.min[i] - box.max[i];
					float way = up < -down ? up : down;
					if (i == 0 || Math.Abs(way) < push.magnitude) { push = Vector3.zero; push[i] = way; }
				}
				box.center += push;
			}
			return box.center - start;
		}

		private static bool Overlaps(Bounds a, Bounds b)
		{
			Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
			for (int i = 0; i < 3; i++)
			{
				if (!(alo[i] < bhi[i] - C_EPS && ahi[i] > blo[i] + C_EPS)) return false;
			}
			return true;
		}

		private static float MoveAxis(ref Bounds box, int axis, float want, List<Obstacle> obstacles, out SweepHit hit)
		{
			hit = default(SweepHit);
			float allowed = want;
			Vector3 lo = box.min, hi = box.max;
			int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
			foreach (Obstacle o in obstacles)
			{
				if ((object)o.terrain != null)
				{
					if (axis != 1 || want >= 0f) continue;
					float ground = o.terrain.SurfaceHeight(box.center.x, box.center.z);
					if (float.IsNaN(ground) || lo.y < ground - 0.05f) continue;
					float gapT = ground - lo.y;
					if (gapT > allowed)
					{
						allowed = Math.Min(0f, gapT);
						hit.collider = o.collider;
						hit.normal = Vector3.up;
						hit.point = new Vector3(box.center.x, ground, box.center.z);
					}
					continue;
				}
				Vector3 olo = o.box.min, ohi = o.box.max;
				if (!(lo[a1] < ohi[a1] - C_EPS && hi[a1] > olo[a1] + C_EPS)) continue;
				if (!(lo[a2] < ohi[a2] - C_EPS && hi[a2] > olo[a2] + C_EPS)) continue;
				if (want > 0f && olo[axis] >= hi[axis] - C_EPS)
				{
					float gap = olo[axis] - hi[axis];
					if (gap < allowed)
					{
						allowed = Math.Max(0f, gap);
						hit = ContactOf(box, o, axis, -1f);
					}
				}
				else if (want < 0f && ohi[axis] <= lo[axis] + C_EPS)
				{
					float gap = ohi[axis] - lo[axis];
					if (gap > allowed)
					{
						allowed = Math.Min(0f, gap);
						hit = ContactOf(box, o, axis, 1f);
					}
				}
			}
			Vector3 c = box.center;
			c[axis] += allowed;
			box.center = c;
			return allowed;
		}

		private static SweepHit ContactOf(Bounds box, Obstacle o, int axis, float normalSign)
		{
			SweepHit h;
			h.collider = o.collider;
			Vector3 n = Vector3.zero;
			n[axis] = normalSign;
			h.normal = n;
			Vector3 p = o.box.ClosestPoint(box.center);
			p[axis] = normalSign < 0f ? o.box.min[axis] : o.box.max[axis];
			h.point = p;
			return h;
		}

		// Keeps the box's bottom on or above a terrain surface it stands over.
		private static bool LiftOntoTerrain(ref Bounds box, List<Obstacle> obstacles)
		{
			bool lifted = false;
			foreach (Obstacle o in obstacles)
			{
				if ((object)o.terrain == null) continue;
				float ground = o.terrain.SurfaceHeight(box.center.x, box.center.z);
				if (float.IsNaN(ground)) continue;
				float bottom = box.min.y;
				if (bottom < ground - C_EPS && bottom > ground - Math.Max(1f, box.size.y))
				{
					Vector3 c = box.center;
					c.y += ground - bottom;
					box.center = c;
					lifted = true;
				}
			}
			return lifted;
		}

		#endregion

		#region fixed step

		private static void FixedStep()
		{
			s_step++;
			float dt = Time.fixedDeltaTime;
			Rigidbody[] bodies = s_bodies.ToArray();
			bool dead = false;
			foreach (Rigidbody b in bodies)
			{
				if (b.m_destroyed) { dead = true; continue; }
				GameObject go = b.m_gameObject;
				if ((object)go == null || !go.m_live || !go.activeInHierarchy) continue;
				b.Step(dt);
			}
			if (dead) s_bodies.RemoveAll(b => b.m_destroyed);
			UpdateTriggers();
		}

		// A collider that moves with a body or is a character controller can start trigger events.
		private static bool IsDynamic(Collider c)
		{
			return c is CharacterController || (object)c.attachedRigidbody != null;
		}

		private static void UpdateTriggers()
		{
			List<Collider> all = ActiveColliders();
			int n = all.Count;
			bool hasTrigger = false;
			foreach (Collider c in all)
			{
				if (c.isTrigger) { hasTrigger = true; break; }
			}
			if (!hasTrigger && s_triggerPairs.Count == 0) return;
			Bounds[] boxes = new Bounds[n];
			bool[] dynamic = new bool[n];
			Rigidbody[] bodies = new Rigidbody[n];
			bool anyTrigger = false;
			for (int i = 0; i < n; i++)
			{
				boxes[i] = all[i].WorldBounds;
				bodies[i] = all[i].attachedRigidbody;
				dynamic[i] = all[i] is CharacterController || (object)bodies[i] != null;
				if (all[i].isTrigger) anyTrigger = true;
			}
			List<TriggerPair> entered = new List<TriggerPair>();
			if (anyTrigger)
			{
				for (int i = 0; i < n; i++)
				{
					Collider t = all[i];
					if (!t.isTrigger) continue;
					for (int j = 0; j < n; j++)
					{
						if (i == j) continue;
						Collider o = all[j];
						if (o.isTrigger && j < i) continue;	// a trigger pair is seen once
						if (!dynamic[i] && !dynamic[j]) continue;
						if (ReferenceEquals(t.m_gameObject, o.m_gameObject)) continue;
						if ((object)bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
						if (!MayCollide(t, o)) continue;
						// Unity starts trigger events from the overlap of the shapes themselves,
						// but this stub only compares the two world bounding boxes. A sphere or
						// capsule trigger therefore fires in the corners of its box as well.
						if (!boxes[i].Intersects(boxes[j])) continue;
						long key = PairKey(t, o);
						TriggerPair p;
						if (s_triggerPairs.TryGetValue(key, out p))
						{
							p.step = s_step;
							continue;
						}
						p = new TriggerPair { trigger = t, other = o, step = s_step };
						s_triggerPairs[key] = p;
						entered.Add(p);
					}
				}
			}
			List<TriggerPair> stayed = new List<TriggerPair>();
			List<TriggerPair> exited = new List<TriggerPair>();
			List<long> drop = new List<long>();
			foreach (KeyValuePair<long, TriggerPair> kv in s_triggerPairs)
			{
				TriggerPair p = kv.Value;
				if (!IsActive(p.trigger) || !IsActive(p.other))
				{
					drop.Add(kv.Key);	// disabled or destroyed: Unity sends no exit
					continue;
				}
				if (p.step != s_step)
				{
					drop.Add(kv.Key);
					exited.Add(p);
				}
				else if (!entered.Contains(p)) stayed.Add(p);
			}
			foreach (long k in drop) s_triggerPairs.Remove(k);
			foreach (TriggerPair p in entered) SendPair(p, "OnTriggerEnter");
			foreach (TriggerPair p in stayed) SendPair(p, "OnTriggerStay");
			foreach (TriggerPair p in exited) SendPair(p, "OnTriggerExit");
		}

		private static void SendPair(TriggerPair p, string message)
		{
			SendCollider(p.trigger, message, p.other);
			SendCollider(p.other, message, p.trigger);
		}

		// To the collider's object and, when different, its body's object; every behaviour gets it, enabled or not.
		private static void SendCollider(Collider self, string message, Collider other)
		{
			if (self.m_destroyed) return;
			GameObject go = self.m_gameObject;
			SendToObject(go, message, other);
			Rigidbody rb = self.attachedRigidbody;
			if ((object)rb != null && !ReferenceEquals(rb.m_gameObject, go)) SendToObject(rb.m_gameObject, message, other);
		}

		internal static void SendToObject(GameObject go, string message, object arg)
		{
			if ((object)go == null || !go.IsLiveActive) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || c is Transform || !(c is MonoBehaviour)) continue;
				Messages.Send(c, message, arg, true);
			}
		}

		#endregion
	}
}
