using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What an AI path controller follows.
	/// </summary>
	public enum AIPathType
	{
		None = 0,
		Path
	}

	/// <summary>
	/// A segment from start to end (the piece of path an AI walks along next).
	/// </summary>
	public struct Line
	{
		public Vector3 start;
		public Vector3 end;

		public Line(Vector3 start, Vector3 end)
		{
			this.start = start;
			this.end = end;
		}

		public float distance
		{
			get { return Vector3.Distance(start, end); }
		}
	}
}
