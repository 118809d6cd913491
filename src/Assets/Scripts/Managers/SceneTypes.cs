using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What the scene manager is busy with.
	/// </summary>
	public enum SceneAction
	{
		None = 0,
		Resting,
		Teleportation,
		SceneLoad
	}

	/// <summary>
	/// Where an entry leads: into another scene, to a world entry point, or to another entry of the same scene.
	/// </summary>
	public enum EntryType
	{
		Scene = 0,
		World,
		Portal
	}

	/// <summary>
	/// A way in and out of a place: an area walked into or an object used. Using it goes through
	/// SceneManager.ActivateEntry; the player arrives at one of its spawn points.
	/// </summary>
	public interface IEntry
	{
		// this entry's uid (a world entry point's uid for Scene and World entries)
		string entryUid { get; }

		// the entry it leads to
		string outEntryUid { get; }

		EntryType entryType { get; }

		Spawn GetRandomSpawnPoint();
	}

	/// <summary>
	/// A move of the player to another entry of the same scene.
	/// </summary>
	public class TeleportationData
	{
		public IEntry entry;

		public TeleportationData(IEntry entry)
		{
			this.entry = entry;
		}
	}

	/// <summary>
	/// A rest of some game hours.
	/// </summary>
	public class RestingData
	{
		public float duration;

		public RestingData(float hours)
		{
			duration = hours;
		}
	}

	/// <summary>
	/// What the loader loads: a scene of the world, the entry point the player arrives at (null: the saved
	/// position), and whether it is the first scene of a game session.
	/// </summary>
	public class LoadSceneData
	{
		public WorldScene scene = null;
		public EntryPointInfo entry = null;
		public bool firstLoad = false;

		public LoadSceneData()
		{
		}
	}

	/// <summary>
	/// One line of the game's event log: the kind of object it is about (an ObjectTools filter such as
	/// "object/entity/props/campfire"), its level and text, and when it happened.
	/// </summary>
	public class LogItemData
	{
		public string filter;
		public LogType type;
		public string text;
		public int frame;

		public LogItemData(string filter, LogType type, string text)
		{
			this.filter = filter;
			this.type = type;
			this.text = text;
			this.frame = CoreManager.frame;
		}
	}
}
