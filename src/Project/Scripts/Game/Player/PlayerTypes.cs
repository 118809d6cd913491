using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Which way the player walks relative to where it faces; the animator's "direction" (-2 when dead).
	/// </summary>
	public enum DirectionType
	{
		No = -1,
		Up = 0,
		Down = 1,
		Left = 2,
		Right = 3
	}

	/// <summary>
	/// Kinds of entity data by entity type; the player's is the character type (Kind.CHR).
	/// </summary>
	public static class DataType
	{
		public const int Player = Kind.CHR;
	}

	/// <summary>
	/// A throw: the arc to fly along, its speed and the spin of the thrown item.
	/// </summary>
	public class ThrowData
	{
		public Vector3[] trajectory = null;
		public float speed = 0.0f;
		public Quaternion rotation = Quaternion.identity;

		public ThrowData()
		{
		}
	}

	/// <summary>
	/// The driver's input to a vehicle: x turns (right +), z drives (forward +).
	/// </summary>
	public class MovementData
	{
		public Vector3 movementDirection = Vector3.zero;

		public MovementData()
		{
		}
	}
}
