// Stand-in for UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints and RigidbodyInterpolation.
// Forces change the velocity at once (continuous modes over one fixed step). Each fixed step a non-kinematic, awake body
// falls with gravity, loses speed to drag, and moves; its colliders (as one box) are pushed out of the non-trigger colliders
// of other bodies and objects they overlap and stop at them, friction slows it on the ground, and it falls asleep after
// resting a few steps. A kinematic body moves only by its transform; turned dynamic, it wakes up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	/// <summary>
	/// Unity also defines FreezePosition, FreezeRotation and FreezeAll as the unions of the axis
	/// flags; this enum lacks them, so combine the single flags instead.
	/// </summary>
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64
	}

	/// <summary>
	/// Only None exists and nothing in the body smooths its transform between steps; Unity also
	/// offers Interpolate and Extrapolate.
	/// </summary>
	public enum RigidbodyInterpolation
	{
		None = 0
	}

	public class Rigidbody : Component
	{
		private const int C_STEPS_TO_SLEEP = 10;

		private Vector3 m_velocity;
		private Vector3 m_angularVelocity;
		private bool m_sleeping;
		private int m_restSteps;
		private bool m_hasMovePosition;
		private Vector3 m_movePosition;
		private bool m_hasMoveRotation;
		private Quaternion m_moveRotation;
		private float m_mass = 1f;
		private bool m_isKinematic;

		public Rigidbody()
		{
			PhysicsWorld.Register(this);
		}

		#region properties

		public Vector3 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; WakeUp(); }
		}

		public Vector3 angularVelocity
		{
			get { return m_angularVelocity; }
			set { m_angularVelocity = value; WakeUp(); }
		}

		public float mass
		{
			get { return m_mass; }
			set { m_mass = value > 1e-7f ? value : 1e-7f; }
		}

		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { if (m_isKinematic && !value) WakeUp(); m_isKinematic = value; }
		}

		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public bool detectCollisions { get; set; } = true;
		/// <summary>
		/// Defaults to the transform's origin and never follows the colliders; Unity works it out
		/// from the attached colliders until a script sets it.
		/// </summary>
		public Vector3 centerOfMass { get; set; }
		public int solverIterationCount { get; set; } = 6;
		public float sleepVelocity { get; set; } = 0.14f;
		public float sleepAngularVelocity { get; set; } = 0.14f;
		public float maxAngularVelocity { get; set; } = 7f;

		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		#endregion

		#region moving

		public void Sleep()
		{
			m_sleeping = true;
			m_velocity = Vector3.zero;
			m_angularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			m_sleeping = false;
			m_restSteps = 0;
		}

		public bool IsSleeping() { return m_sleeping; }

		#endregion

		#region forces

		private Vector3 DeltaV(Vector3 f, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Acceleration: return f * dt;
				case ForceMode.Impulse: return f / m_mass;
				case ForceMode.VelocityChange: return f;
				default: return f * (dt / m_mass);
			}
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			m_velocity += DeltaV(force, mode);
			WakeUp();
		}

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

		// Torque with the inertia of a unit-size body of this mass.
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			m_angularVelocity += DeltaV(torque, mode);
			WakeUp();
		}

		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }

		public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			if (isKinematic) return;
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// Pushes away from the explosion; a radius of 0 reaches any distance, otherwise the force falls off linearly to the
		// radius. upwardsModifier lowers the explosion point, which lifts the push.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			if (isKinematic) return;
			Vector3 center = worldCenterOfMass;
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 dir = center - from;
			float dist = dir.magnitude;
			float scale = 1f;
			if (explosionRadius > 0f)
			{
				if (dist > explosionRadius) return;
				scale = 1f - dist / explosionRadius;
			}
			Vector3 n = dist > 1e-6f ? dir / dist : Vector3.up;
			AddForce(n * (explosionForce * scale), mode);
		}

		#endregion

		#region simulation

		// The body's own colliders (here and on children without a body of their own).
		internal List<Collider> OwnColliders()
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in m_gameObject.GetComponentsInChildren<Collider>())
			{
				if (!c.isTrigger && PhysicsWorld.IsActive(c) && ReferenceEquals(c.attachedRigidbody, this)) result.Add(c);
			}
			return result;
		}

		internal void Step(float dt)
		{
			Transform t = transform;
			if (m_hasMovePosition) { t.position = m_movePosition; m_hasMovePosition = false; }
			if (m_hasMoveRotation) { t.rotation = m_moveRotation; m_hasMoveRotation = false; }
			if (isKinematic)
			{
				Rest(true);
				return;
			}
			if (m_sleeping) return;

			if (useGravity) m_velocity += Physics.gravity * dt;
			m_velocity *= Mathf.Clamp01(1f - drag * dt);
			m_angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (maxAngularVelocity > 0f && m_angularVelocity.magnitude > maxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * maxAngularVelocity;
			ApplyConstraints();

			Vector3 delta = m_velocity * dt;
			List<Collider> own = detectCollisions ? OwnColliders() : null;
			if (own != null && own.Count > 0 && delta.sqrMagnitude > 0f)
			{
				Bounds box = own[0].WorldBounds;
				for (int i = 1; i < own.Count; i++) box.Encapsulate(own[i].WorldBounds);
				CollisionFlags flags;
				Func<Collider, bool> blocks = c => !ReferenceEquals(c.attachedRigidbody, this) && BlocksAny(own, c);
				Vector3 pushed = PhysicsWorld.PushOut(box, blocks);
				box.center += pushed;
				Vector3 moved = pushed + PhysicsWorld.SweepBox(box, delta, 0f, blocks, out flags, null);
				if (Math.Abs(moved.x - delta.x) > 1e-6f) m_velocity.x = 0f;
				if (Math.Abs(moved.z - delta.z) > 1e-6f) m_velocity.z = 0f;
				float fall = -m_velocity.y;
				if ((flags & (CollisionFlags.Below | CollisionFlags.Above)) != 0) m_velocity.y = 0f;
				// Friction here uses only the dynamicFriction of the body's first collider's
				// material, or 0.6 when it has none; Unity combines the materials of both touching
				// colliders, averaging them by default.
				if ((flags & CollisionFlags.Below) != 0)
				{
					// Ground friction: the horizontal speed drops by mu times the fall the ground stops (g * dt at rest).
					float mu = own[0].sharedMaterial != null ? own[0].sharedMaterial.dynamicFriction : 0.6f;
					Vector3 h = new Vector3(m_velocity.x, 0f, m_velocity.z);
					float speed = h.magnitude;
					float drop = mu * Math.Max(fall, Physics.gravity.magnitude * dt);
					if (speed <= drop) { m_velocity.x = 0f; m_velocity.z = 0f; }
					else { h *= (speed - drop) / speed; m_velocity.x = h.x; m_velocity.z = h.z; }
					m_angularVelocity *= Mathf.Clamp01(1f - 5f * dt);
				}
				t.position = t.position + moved;
			}
			else t.position = t.position + delta;

			if (m_angularVelocity.sqrMagnitude > 1e-12f)
			{
				float angle = m_angularVelocity.magnitude * dt * Mathf.Rad2Deg;
				t.rotation = Quaternion.AngleAxis(angle, m_angularVelocity.normalized) * t.rotation;
			}
			Rest(m_velocity.magnitude < sleepVelocity && m_angularVelocity.magnitude < sleepAngularVelocity);
		}

		private static bool BlocksAny(List<Collider> own, Collider other)
		{
			foreach (Collider c in own)
			{
				if (PhysicsWorld.MayCollide(c, other)) return true;
			}
			return false;
		}

		private void Rest(bool still)
		{
			if (!still) { m_restSteps = 0; return; }
			if (++m_restSteps >= C_STEPS_TO_SLEEP)
			{
				m_sleeping = true;
				if (!isKinematic) { m_velocity = Vector3.zero; m_angularVelocity = Vector3.zero; }
			}
		}

		private void ApplyConstraints()
		{
			RigidbodyConstraints c = constraints;
			if (c == RigidbodyConstraints.None) return;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) m_velocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) m_velocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) m_velocity.z = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) m_angularVelocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) m_angularVelocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) m_angularVelocity.z = 0f;
		}

		#endregion
	}
}
