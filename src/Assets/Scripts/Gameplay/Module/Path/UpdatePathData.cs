using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A change of the path graph: the nodes inside the bounds become walkable or not.
	/// </summary>
	public class UpdatePathData
	{
		public Bounds bounds;
		public bool walkability;

		public UpdatePathData(Bounds bounds, bool walkability)
		{
			this.bounds = bounds;
			this.walkability = walkability;
		}
	}
}
