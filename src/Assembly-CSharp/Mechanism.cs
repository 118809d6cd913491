using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A mechanism of the level (a base entity, type Kind.BASE_ENTITY): its sub-type names what it is.
	/// </summary>
	public abstract class Mechanism : Entity
	{
		// Mechanism sub-types (= Kind)
		public enum Type
		{
			/// <summary>
			/// This value equals Kind.DOOR, so subType casts straight to this enum.
			/// </summary>
			Door = Kind.DOOR,
		}

		public override int type
		{
			get { return Kind.BASE_ENTITY; }
		}

		public Mechanism.Type mechanismType
		{
			// The cast has no check. A subType with no member here still casts.
			get { return (Mechanism.Type)subType; }
		}

		public override bool canUse
		{
			// A dead mechanism can no longer be used or highlighted.
			get { return !isDead; }
		}

		public override bool canHighlight
		{
			get { return !isDead; }
		}
	}
}
