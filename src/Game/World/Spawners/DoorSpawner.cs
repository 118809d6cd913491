/*
 * Places randomly chosen door entries at randomly chosen spawn points, but only when the current
 * scene is new or the spawner is set to spawn on every load. Spawn draws the number of pairs
 * without replacement from copies of the spawn-point and door lists, so no point or door is used
 * twice in one pass. For each pair it builds a DoorData from the door's info, copies the entry's
 * lock settings, and applies the optional range, max health and material overrides before spawning
 * the entity on the spawner's floor. The base Spawn runs at the end, except on the early return
 * when either list is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// 门生成器。
	/// </summary>
	[AddComponentMenu("CyroZo/Spawner/Door")]
	public class DoorSpawner : Spawner
	{
		#region Defined embeded class members.
		/// <summary>
		/// 物件。
		/// </summary>
		[Serializable]
		public class DoorItem : Item
		{
			#region Defined only in DoorItem class members.
			/// <summary>
			/// 门状态。
			/// </summary>
			public DoorStatus status;

			/// <summary>
			/// 是否覆盖门材质？
			/// </summary>
			public bool overrideMaterial = false;

			/// <summary>
			/// 是否覆盖门最大生命值？
			/// </summary>
			public bool overrideMaxHealth = false;

			/// <summary>
			/// 最大生命值。
			/// </summary>
			public Vector2 maxHealth = new Vector2 (300f, 300f);

			/// <summary>
			/// 材质（id）列表。
			/// </summary>
			public List<int> materials = new List<int> ();

			/// <summary>
			/// 是否覆盖门范围？
			/// </summary>
			public bool overrideRange = false;

			/// <summary>
			/// 门范围。
			/// </summary>
			public float range;
			#endregion
		}
		#endregion

		#region Extends virtual functions from Spawner class members.
		protected override void Awake ()
		{
			base.Awake ();
		}

		protected override void Start ()
		{
			base.Start ();
		}

		/// <summary>
		/// 生成随机的物件。
		/// </summary>
		public override void Spawn (Value parameters)
		{
			/* 如果生成点为0或物件为0则不生成物件。 */
			if (m_spawnPoints.IsEmpty () || m_items.IsEmpty ())
				return;

			WorldData worldData = WorldData.instance;

			/* 生成物件路的条件是：
             * 1. 声明周期为播放器每次IN场景。
             * 2. 新场景被载入。 */
			if (worldData.currentScene.isNew || m_spawnerType == SpawnerType.EveryLoad)
			{
				// Starts at 1, so any select type other than All or Count spawns a single pair.
				int count = 1;
				List<SpawnItem> spawnItems = new List<SpawnItem> ();
				List<DoorItem> doorItems = new List<DoorItem> ();

				/* 获取要生成的数量。 */
				if (m_objectsSelectType == RandomSelectType.All)
				{
					// All spawns as many pairs as the shorter list allows: 5 points and 3 doors
					// give 3.
					count = Mathf.Min (m_spawnPoints.Count, m_items.Count);
				}
				else if (m_objectsSelectType == RandomSelectType.Count)
				{
					// Count also caps at the selected count: 5 points, 3 doors and a count of 2
					// give 2. A selected count of 0 or less falls into the branch below.
					count = Mathf.Min (Mathf.Min (m_spawnPoints.Count, m_items.Count), m_objectsSelectCount);
				}

				// There is nothing to place, but the base Spawn still runs before leaving.
				if (count <= 0)
				{
					base.Spawn (parameters);
					return;
				}

				/* 生成随机的生成点和随机的物件。 */
				SpawnItem spawnItem;
				DoorItem door;
				// The copies are consumed by the draw, which leaves the configured lists intact.
				List<SpawnItem> spawns = new List<SpawnItem> (m_spawnPoints);
				List<DoorItem> items = new List<DoorItem> (m_items);
				int index;

				for (int i = 0; i < count; i++)
				{
					// The int overload of Random.Range excludes its upper bound, so the index
					// always falls within the shrinking list.
					index = UnityEngine.Random.Range (0, spawns.Count);
					spawnItem = spawns [index];
					spawnItems.Add (spawnItem);
					spawns.RemoveAt (index);

					index = UnityEngine.Random.Range (0, items.Count);
					door = items [index];
					doorItems.Add (door);
					items.RemoveAt (index);
				}

				// 生成物件
				for (int i = 0; i < count; i++)
				{
					// The i-th drawn door goes to the i-th drawn spawn point.
					door = doorItems [i];
					spawnItem = spawnItems [i];
					// An id of -1 marks an empty entry, and the spawn point drawn for it stays
					// unused this pass.
					if (door.id == -1)
						continue;

					/* Door */
					DoorInfo doorInfo = InfoManager.GetDoorInfo (door.id);
					DoorData doorData = ObjectTools.CreateBaseEntityData (doorInfo) as DoorData;
					doorData.doorStatus = door.status;
					doorData.lockType = door.lockType;
					doorData.lockedType = door.lockedType;
					doorData.lockId = door.lockId;
					doorData.lockUid = door.lockUid;
					doorData.lockLevel = door.lockLevel;
					doorData.keyType = door.keyType;
					// The range override wins. Otherwise door type 0 takes the hinged range and
					// any other type takes the sliding range.
					doorData.range = door.overrideRange ? door.range : (doorInfo.doorType == 0 ? m_hingedRange : m_slidingRange);

					// useMaxHealth
					if (door.overrideMaxHealth)
					{
						// Generate random health for entity.
						doorData.maxHealth = UnityEngine.Random.Range (door.maxHealth.x, door.maxHealth.y);
					}

					// useMaterial
					if (door.overrideMaterial)
					{
						// Generate random material.
						doorData.doorMaterialId = door.materials [UnityEngine.Random.Range (0, door.materials.Count)];
					}

					/* Door */
					Door entity = ObjectTools.SpawnBaseEntity (doorData, spawnItem.spawn, m_floor) as Door;
					// The as-cast yields null when the spawned entity is not a Door, and the uid
					// assignment is then skipped.
					if (entity != null)
					{
						entity.spawnerUid = this.uid;
						// An empty configured uid is replaced by a freshly generated one;
						// otherwise the entity keeps the configured uid.
						entity.uid = door.uid.IsEmpty () ? Uid.Generate () : door.uid;
					}
				}
			}

			base.Spawn (parameters);
		}
		#endregion

		#region Extends from Spawner class members.
		/// <summary>
		/// 生成器类型。
		/// </summary>
		public override int type
		{
			get { return alrato.Type.DoorSpawner; }
		}
		#endregion

		#region Defined only in DoorSpawner class members.
		/// <summary>
		/// 门列表。
		/// </summary>
		public List<DoorItem> m_items = new List<DoorItem> ();

		/// <summary>
		/// 铰链门范围值。
		/// </summary>
		public float m_hingedRange = 90f;

		/// <summary>
		/// 滑动门范围值。
		/// </summary>
		public float m_slidingRange = -1.75f;
		#endregion
	}
}
