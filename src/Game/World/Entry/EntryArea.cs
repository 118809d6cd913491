using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// An entry the player walks into (a road out of the map, a passage to another place): entering it activates it
	/// through SceneManager.ActivateEntry. The player arrives at one of its spawn points; for a moment after that the
	/// area does not send the player back.
	/// </summary>
	[AddComponentMenu("CyroZo/Triggers/Entry Area")]
	public class EntryArea : AreaTrigger, IEntry
	{
		// seconds after an arrival during which entering does nothing
		public const float C_ARRIVAL_TIME = 1.0f;

		public string m_entryUid = string.Empty;
		public string m_outEntryUid = string.Empty;
		public EntryType m_entryType = EntryType.Scene;

		// where the player arrives; the Spawns under the area when empty
		public List<Spawn> m_spawnPoints = new List<Spawn>();

		private float m_pArrivalTime = float.NegativeInfinity;

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			if (m_spawnPoints.Count == 0)
			{
				m_spawnPoints.AddRange(GetComponentsInChildren<Spawn>(true));
			}
		}

		// the scene's entries are collected when it is prepared; one that comes later joins then
		protected override void Start()
		{
			base.Start();

			if (SceneManager.instance != null)
			{
				SceneManager.instance.ManageEntry(this);
			}
		}
		#endregion

		#region AreaTrigger
		protected override bool OnObjectAcquired(BaseObject obj)
		{
			if (obj is Player && !isArriving && SceneManager.instance != null && !SceneManager.instance.isInAction)
			{
				SceneManager.instance.ActivateEntry(this);
			}

			return true;
		}
		#endregion

		#region IEntry
		// One of the active spawn points at random, null if there is none. The player arrives there now.
		public Spawn GetRandomSpawnPoint()
		{
			m_pArrivalTime = Time.realtimeSinceStartup;
			return EntryTools.GetRandomSpawnPoint(m_spawnPoints);
		}

		public string entryUid
		{
			get { return m_entryUid; }
		}

		public string outEntryUid
		{
			get { return m_outEntryUid; }
		}

		public EntryType entryType
		{
			get { return m_entryType; }
		}
		#endregion

		#region Properties
		private bool isArriving
		{
			get { return Time.realtimeSinceStartup - m_pArrivalTime < C_ARRIVAL_TIME; }
		}

		public override int type
		{
			get { return alrato.Trigger.SceneEntryPoint; }
		}
		#endregion
	}

	/// <summary>
	/// Helpers of the entries.
	/// </summary>
	public static class EntryTools
	{
		// A random one of the spawn points whose object is active.
		public static Spawn GetRandomSpawnPoint(List<Spawn> points)
		{
			List<Spawn> active = new List<Spawn>();
			for (int i = 0; i < points.Count; ++i)
			{
				if (points[i] != null && points[i].gameObject.activeInHierarchy)
				{
					active.Add(points[i]);
				}
			}

			return active.Count > 0 ? active[Random.Range(0, active.Count)] : null;
		}
	}
}
