using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A door that turns on its hinges (doorType 0): the leaf turns by range degrees about the hinge's up axis.
	/// </summary>
	[AddComponentMenu("CyroZo/Doors/HingedDoor")]
	public class HingedDoor : MovingDoor
	{
		protected override void SetOpening(float t)
		{
			// This is applied after the closed rotation. Range 90 at t 0.5 turns the leaf 45
			// degrees.
			leaf.localRotation = m_pClosedRotation * Quaternion.Euler(0.0f, range * t, 0.0f);
		}
	}
}
