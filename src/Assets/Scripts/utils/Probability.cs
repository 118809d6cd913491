using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Random events.
	/// </summary>
	public static class Probability
	{
		// True with probability p (0..1)
		public static bool Occurrence(float p)
		{
			if (p <= 0.0f)
			{
				return false;
			}

			if (p >= 1.0f)
			{
				return true;
			}

			return Random.value < p;
		}
	}
}
