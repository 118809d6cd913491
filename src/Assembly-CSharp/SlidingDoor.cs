using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A door that slides aside (doorType 1): the leaf moves by range metres along its local x axis.
	/// </summary>
	[AddComponentMenu("CyroZo/Doors/SlidingDoor")]
	public class SlidingDoor : MovingDoor
	{
		protected override void SetOpening(float t)
		{
			// The offset is along the closed pose's local x. Range 2 at t 0.25 moves the leaf 0.5.
			leaf.localPosition = m_pClosedPosition + m_pClosedRotation * Vector3.right * (range * t);
		}
	}
}
