// Stand-in for UnityEngine.Joint and CharacterJoint:
// they keep their settings and connected body; the physics stand-in does not constrain bodies by them.
using System;

namespace UnityEngine
{
	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
	}

	public class CharacterJoint : Joint
	{
	}
}
