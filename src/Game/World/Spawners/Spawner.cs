using System;
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Base of the level's spawners: spawn points, what to spawn (set in the level), how many and how often.
	/// A spawner active when the level starts spawns once by itself; spawners of a group are fired by the group.
	/// </summary>
	public abstract class Spawner : CoreObject
	{
		#region Defined embeded class members.
		/// <summary>
		/// A typed value of a spawned object's parameter (VariableType in type).
		/// </summary>
		[Serializable]
		public class ItemParameter
		{
			public int type = (int)VariableType.Int;
			public bool b = false;
			public int i = 0;
			public float f = 0.0f;
			public string s = string.Empty;
			public Vector2 v2 = Vector2.zero;
			public Vector3 v3 = Vector3.zero;
		}

		/// <summary>
		/// An object a spawner may place: its id (-1: nothing), uid, lock, parameters and random inventory.
		/// </summary>
		[Serializable]
		public class Item
		{
			public int id = -1;
			public string uid = string.Empty;

			public LockType lockType;
			public LockedType lockedType;
			public KeyType keyType;
			public int lockId = -1;
			public string lockUid = string.Empty;
			public int lockLevel = 0;

			public List<string> parametersKeys = new List<string>();
			public List<ItemParameter> parametersValues = new List<ItemParameter>();

			public bool updatePath = false;

			// Fill the inventory from randomItemSelector (-1: the entity's own selector)
			public bool randomInventory = false;
			public int randomItemSelector = -1;
		}
		#endregion

		#region Fields
		public string m_uid = string.Empty;

		public List<SpawnItem> m_spawnPoints = new List<SpawnItem>();

		public SpawnerType m_spawnerType;
		public RandomSelectType m_objectsSelectType;
		public int m_objectsSelectCount = 1;

		public BuildingFloor m_floor = null;

		// Spawn by itself when the level starts (spawners fired by a group keep it but are spawned first)
		public bool m_spawnOnStart = true;

		protected bool m_pSpawned = false;
		#endregion

		#region Extends virtual functions from MonoBehaviour class members.
		protected override void Awake()
		{
			base.Awake();

			if (m_uid.IsEmpty())
			{
				m_uid = Tools.GetFullName(transform);
			}

			base.uid = m_uid;
		}

		protected override void Start()
		{
			base.Start();

			if (m_spawnOnStart && !m_pSpawned && WorldData.instance != null && WorldData.instance.currentScene != null)
			{
				Spawn(Value.invalid);
			}
		}
		#endregion

		#region Defined only in Spawner class members.
		// Spawns what the spawner holds; subclasses call it when they are done
		public virtual void Spawn(Value parameters)
		{
			m_pSpawned = true;
		}
		#endregion

		#region Extends from CoreObject class members.
		public abstract override int type { get; }

		public override int objectType
		{
			get { return CoreObject.Spawner; }
		}

		public override string uid
		{
			get { return m_uid; }
			set
			{
				m_uid = value == null ? string.Empty : value;
				base.uid = m_uid;
			}
		}
		#endregion

		#region Properties
		public BuildingFloor floor
		{
			get { return m_floor; }
			set { m_floor = value; }
		}

		public bool isSpawned
		{
			get { return m_pSpawned; }
		}

		public List<SpawnItem> spawnPoints
		{
			get { return m_spawnPoints; }
		}
		#endregion
	}
}
