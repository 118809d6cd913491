// Stand-in for UnityEngine.Joint, CharacterJoint, HingeJoint, FixedJoint, SpringJoint and their limit/spring/motor structs:
// they keep their settings and connected body; the physics stand-in does not constrain bodies by them.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct SoftJointLimit
	{
		public float limit;
		public float spring;
		public float damper;
		public float bounciness;
	}

	[Serializable]
	public struct JointLimits
	{
		public float min;
		public float max;
		public float minBounce;
		public float maxBounce;
	}

	[Serializable]
	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	[Serializable]
	public struct JointMotor
	{
		public float targetVelocity;
		public float force;
		public bool freeSpin;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public Vector3 anchor { get; set; }
		public Vector3 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;
		public bool enableCollision { get; set; }
	}

	public class CharacterJoint : Joint
	{
		public Vector3 swingAxis { get; set; } = Vector3.up;
		public SoftJointLimit lowTwistLimit { get; set; } = new SoftJointLimit { limit = -20f };
		public SoftJointLimit highTwistLimit { get; set; } = new SoftJointLimit { limit = 70f };
		public SoftJointLimit swing1Limit { get; set; } = new SoftJointLimit { limit = 40f };
		public SoftJointLimit swing2Limit { get; set; } = new SoftJointLimit { limit = 40f };
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
		public Vector3 targetAngularVelocity { get; set; }
	}

	public class HingeJoint : Joint
	{
		public JointMotor motor { get; set; }
		public JointLimits limits { get; set; }
		public JointSpring spring { get; set; }
		public bool useMotor { get; set; }
		public bool useLimits { get; set; }
		public bool useSpring { get; set; }

		// The angle between the two bodies about the axis, from their rotations.
		public float angle
		{
			get
			{
				Quaternion a = transform.rotation;
				Quaternion b = connectedBody != null ? connectedBody.rotation : Quaternion.identity;
				float deg;
				Vector3 ax;
				(Quaternion.Inverse(b) * a).ToAngleAxis(out deg, out ax);
				if (deg > 180f) deg -= 360f;
				return Vector3.Dot(ax, axis.normalized) < 0f ? -deg : deg;
			}
		}

		public float velocity
		{
			get
			{
				Rigidbody rb = GetComponent<Rigidbody>();
				return rb == null ? 0f : Vector3.Dot(rb.angularVelocity, transform.TransformDirection(axis).normalized) * Mathf.Rad2Deg;
			}
		}
	}

	public class FixedJoint : Joint
	{
	}

	public class SpringJoint : Joint
	{
		public float spring { get; set; } = 10f;
		public float damper { get; set; } = 0.2f;
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
	}
}
