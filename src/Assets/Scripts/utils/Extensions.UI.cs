using UnityEngine;

namespace alrato
{
	public static partial class Extensions
	{
		public static bool Contains(int[] array, int value)
		{
			return array != null && System.Array.IndexOf(array, value) >= 0;
		}

		/// <summary>
		/// The first component of the type on the transform's object or above it; null if there is none.
		/// </summary>
		public static T FindInParents<T>(this Transform transform) where T : Component
		{
			return NGUITools.FindInParents<T>(transform);
		}
	}
}
