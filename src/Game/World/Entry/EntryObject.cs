using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// An entry the player uses (a door to another scene, a ladder, a hatch): aimed at and used like an entity, it is
	/// activated through SceneManager.ActivateEntry. It is part of the scene and not saved.
	/// </summary>
	[AddComponentMenu("CyroZo/World/Entry Object")]
	public class EntryObject : BaseEntity, IEntry
	{
		public string m_entryUid = string.Empty;
		public string m_outEntryUid = string.Empty;
		public EntryType m_entryType = EntryType.Scene;

		// where the player arrives; the Spawns under the object when empty
		public List<Spawn> m_spawnPoints = new List<Spawn>();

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

		#region BaseObject
		public override void Highlight()
		{
			Highlight(m_entryType == EntryType.Portal ? Consts.HC_ENTRY_PORTAL_OBJECT : Consts.HC_ENTRY_SCENE_OBJECT);
		}

		public override bool canUse
		{
			get { return true; }
		}

		public override bool canHighlight
		{
			get { return true; }
		}

		public override bool isSaveable
		{
			get { return false; }
		}
		#endregion

		#region IEntry
		public Spawn GetRandomSpawnPoint()
		{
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
	}
}
