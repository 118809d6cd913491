using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What a hit does.
	/// </summary>
	public enum HitType
	{
		Damage = 0
	}

	/// <summary>
	/// One hit on an entity: who hit, where, how hard and how far it pushes bodies around.
	/// A value: passed to OnHit, kept by the AI as its last hit and sent with the "hit" signal (boxed in a Value).
	/// </summary>
	public struct HitData
	{
		public HitType type;

		public float damage;

		// impulse given to loose rigidbodies within pushBodyRadius of the point
		public float pushBodyForce;
		public float pushBodyRadius;

		// who hit (a character, or the owner of a bullet); null for the world
		public BaseObject sender;

		public Vector3 point;
		public Vector3 normal;
		public Vector3 direction;

		// the bullet that hit, null for melee
		public BulletData bulletData;
	}
}
