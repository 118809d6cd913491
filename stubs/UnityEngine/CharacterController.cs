// Stand-in for UnityEngine.CharacterController, ControllerColliderHit and CollisionFlags. The controller is an upright
// capsule, taken as its axis-aligned box; Move sweeps that box (sideways first, then up or down) and stops at the
// non-trigger colliders of other objects, steps up obstacles no higher than stepOffset, stands on terrain, and sends
// OnControllerColliderHit for each contact to the controller's object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public class ControllerColliderHit
	{
		internal CharacterController m_Controller;
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal Vector3 m_MoveDirection;
		/// <summary>
		/// Move fills this with the length of the motion, but no public moveLength reads it here,
		/// unlike Unity's ControllerColliderHit, which exposes moveLength.
		/// </summary>
		internal float m_MoveLength;

		public CharacterController controller { get { return m_Controller; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return (object)m_Collider == null ? null : m_Collider.attachedRigidbody; } }
		public GameObject gameObject { get { return (object)m_Collider == null ? null : m_Collider.gameObject; } }
		public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public Vector3 moveDirection { get { return m_MoveDirection; } }
	}

	public class CharacterController : Collider
	{
		private Vector3 m_velocity;
		/// <summary>
		/// Move keeps the last result here, but no collisionFlags or isGrounded property reads it,
		/// unlike Unity's controller, which exposes both from its last Move.
		/// </summary>
		private CollisionFlags m_flags;

		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; } = Vector3.zero;
		public float stepOffset { get; set; } = 0.3f;
		public float minMoveDistance { get; set; } = 0f;
		public bool detectCollisions { get; set; } = true;

		public Vector3 velocity { get { return m_velocity; } }

		internal override void ShapeKey(out Vector3 a, out Vector3 b)
		{
			a = center;
			b = new Vector3(radius, height, 0f);
		}

		// An upright capsule whatever the rotation, as Unity's controller.
		internal override Bounds ComputeWorldBounds()
		{
			Vector3 s = m_l2w.lossyScale;
			float r = Math.Abs(radius) * Mathf.Max(Math.Abs(s.x), Math.Abs(s.z));
			float h = Mathf.Max(Math.Abs(height) * Math.Abs(s.y), 2f * r);
			Vector3 c = m_l2w.MultiplyPoint3x4(Vector3.zero) + Vector3.Scale(center, s);
			return new Bounds(c, new Vector3(2f * r, h, 2f * r));
		}

		internal override bool ShapeRaycast(Vector3 origin, Vector3 direction, float maxDistance, float inflate, out float distance, out Vector3 normal)
		{
			Bounds b = WorldBounds;
			b.Expand(inflate * 2f);
			int axis;
			float sign;
			normal = Vector3.zero;
			if (!PhysicsWorld.RaySlab(origin, direction.normalized, b.min, b.max, maxDistance, out distance, out axis, out sign)) return false;
			normal[axis] = sign;
			return true;
		}

		internal override Vector3 ShapeClosestPoint(Vector3 p, out bool inside)
		{
			Bounds b = WorldBounds;
			inside = b.Contains(p);
			return inside ? p : b.ClosestPoint(p);
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (!PhysicsWorld.IsActive(this))
			{
				Debug.LogError("CharacterController.Move called on inactive controller", this);
				return CollisionFlags.None;
			}
			float dt = Time.deltaTime;
			if (minMoveDistance > 0f && motion.magnitude < minMoveDistance)
			{
				m_velocity = Vector3.zero;
				return m_flags = CollisionFlags.None;
			}
			Transform root = transform;
			List<PhysicsWorld.SweepHit> hits = new List<PhysicsWorld.SweepHit>();
			CollisionFlags flags;
			Vector3 moved = PhysicsWorld.SweepBox(WorldBounds, motion, stepOffset, c => detectCollisions && !c.transform.IsChildOf(root) && PhysicsWorld.MayCollide(this, c), out flags, hits);
			root.position = root.position + moved;
			m_flags = flags;
			m_velocity = dt > 0f ? moved / dt : Vector3.zero;
			if (hits.Count > 0)
			{
				Vector3 dir = motion.normalized;
				float len = motion.magnitude;
				foreach (PhysicsWorld.SweepHit h in hits)
				{
					if (m_destroyed || !m_gameObject.IsLiveActive) break;
					ControllerColliderHit hit = new ControllerColliderHit
					{
						m_Controller = this,
						m_Collider = h.collider,
						m_Point = h.point,
						m_Normal = h.normal,
						m_MoveDirection = dir,
						m_MoveLength = len
					};
					PhysicsWorld.SendToObject(m_gameObject, "OnControllerColliderHit", hit);
				}
			}
			return flags;
		}
	}
}
