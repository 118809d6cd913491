/*
 * A serializable pair of ints, which ToString prints as "(3, -1)" for x 3 and y -1.
 */
using System;

namespace alrato
{
	[Serializable]
	public struct Vector2i
	{
		public int x;
		public int y;

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", x, y);
		}
	}
}
