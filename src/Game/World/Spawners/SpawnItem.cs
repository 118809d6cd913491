using System;

namespace alrato
{
	/// <summary>
	/// A spawn point of a spawner (set in the level).
	/// </summary>
	[Serializable]
	public class SpawnItem
	{
		public Spawn spawn;
	}
}
