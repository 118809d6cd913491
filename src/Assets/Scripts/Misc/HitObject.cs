using System;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Something a blow can reach, with how well: factor 0 is dead ahead and close, 1 at the edge of reach.
	/// Sorts by factor, best first.
	/// </summary>
	public class HitObject<T> : IComparable<HitObject<T>>
	{
		public T obj;
		public float factor;
		public Vector3 hitPoint;

		public HitObject()
		{
		}

		public int CompareTo(HitObject<T> other)
		{
			if (other == null)
			{
				return -1;
			}

			return factor.CompareTo(other.factor);
		}
	}
}
