/*
 * Places randomly chosen object entries at randomly chosen spawn points, under the same new-scene
 * or EveryLoad rule and the same draw-without-replacement pairing as the door spawner. For each
 * pair it turns the entry's typed parameters into a property dictionary and adds the saveable,
 * update_path and update_bounds keys. It then spawns either a simple object from its info or a
 * full entity chosen by object type and subtype. Spawned entities get the spawner uid, their own
 * uid, an optional random inventory and the properties through Setup. When update_path is on, the
 * spawn point's update bounds are sent to the PathManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// 物件生成器。
	/// </summary>
	[AddComponentMenu("CyroZo/Spawner/Object")]
	public class ObjectSpawner : Spawner
	{
		#region Defined embeded class members.
		/// <summary>
		/// 物件。
		/// </summary>
		[Serializable]
		public class ObjectItem : Item
		{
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
				// Starts at 1, so select types other than All and Count spawn a single pair.
				int count = 1;
				List<SpawnItem> spawnItems = new List<SpawnItem> ();
				List<ObjectItem> objectItems = new List<ObjectItem> ();

				/* 获取要生成的数量。 */
				if (m_objectsSelectType == RandomSelectType.All)
				{
					// All uses the shorter of the two lists: 4 points and 6 items give 4.
					count = Mathf.Min (m_spawnPoints.Count, m_items.Count);
				}
				else if (m_objectsSelectType == RandomSelectType.Count)
				{
					// Count also caps at the selected count, so 4 points, 6 items and a count of 2
					// give 2.
					count = Mathf.Min (Mathf.Min (m_spawnPoints.Count, m_items.Count), m_objectsSelectCount);
				}

				// There is nothing to place, but the base Spawn still runs.
				if (count <= 0)
				{
					base.Spawn (parameters);
					return;
				}

				/* 生成随机的生成点和随机的物件。 */
				SpawnItem spawnItem;
				ObjectItem objectItem;
				// Drawing from copies keeps the configured lists intact and prevents repeats
				// within a pass.
				List<SpawnItem> spawns = new List<SpawnItem> (m_spawnPoints);
				List<ObjectItem> items = new List<ObjectItem> (m_items);
				int index;

				for (int i = 0; i < count; i++)
				{
					// The int Random.Range excludes its maximum, so the index stays valid as the
					// list shrinks.
					index = UnityEngine.Random.Range (0, spawns.Count);
					spawnItem = spawns [index];
					spawnItems.Add (spawnItem);
					spawns.RemoveAt (index);

					index = UnityEngine.Random.Range (0, items.Count);
					objectItem = items [index];
					objectItems.Add (objectItem);
					items.RemoveAt (index);
				}

				// 生成物件
				ObjectInfo info;

				// The entity instance.
				BaseEntity baseEntity = null;
				ValueDictionary properties;
				bool saveable = true;
				// Pairs are consumed by index: the i-th drawn item goes to the i-th drawn spawn
				// point.
				for (int i = 0; i < count; i++)
				{
					objectItem = objectItems [i];
					spawnItem = spawnItems [i];
					// An id of -1 is an empty entry, and its spawn point stays unused.
					if (objectItem.id == -1)
						continue;

					// The properties dictionary.
					properties = new ValueDictionary ();
					// Keys and values are parallel lists read by index. A value whose type is none
					// of the six listed kinds adds no entry.
					for (int j = 0; j < objectItem.parametersKeys.Count; j++)
					{
						switch (objectItem.parametersValues[j].type)
						{
                            case (int)VariableType.Bool:
							properties [objectItem.parametersKeys [j]] = objectItem.parametersValues [j].b;
							break;
                            case (int)VariableType.Int:
							properties [objectItem.parametersKeys [j]] = objectItem.parametersValues [j].i;
							break;
                            case (int)VariableType.Float:
							properties [objectItem.parametersKeys [j]] = objectItem.parametersValues [j].f;
							break;
                            case (int)VariableType.String:
							properties [objectItem.parametersKeys [j]] = objectItem.parametersValues [j].s;
							break;
                            case (int)VariableType.Vector2:
                            properties [objectItem.parametersKeys [j]] = objectItem.parametersValues [j].v2;
							break;
                            case (int)VariableType.Vector3:
                            properties [objectItem.parametersKeys [j]] = objectItem.parametersValues [j].v3;
							break;
						}
					}

					// saveable
					saveable = m_spawnerType == SpawnerType.EveryLoad ? false : true;
					// EveryLoad spawns are marked not saveable, since this spawner places them
					// again on each load; every other spawner type marks them saveable.
					properties ["saveable"] = saveable;

					// Set bounds data for update.
					List<Bounds> bounds = spawnItem.spawn.GetUpdateBounds ();
					// The bounds come from the spawn point's update bounds list, or from its own
					// volume bounds when that list is empty.
					properties ["update_path"] = objectItem.updatePath;
					properties ["update_bounds"] = new Value (bounds);

					// spawn as prefab, if the object was simple object.
					if (InfoManager.IsSimpleObject (objectItem.id))
					{
						info = InfoManager.GetInfo (objectItem.id);
						// An unknown id skips the pair entirely, including the path update below.
						if (info == null)
							continue;

						ObjectTools.SpawnObject (info, spawnItem.spawn, properties, floor);
					}
					else
					{
						// Non-simple objects are routed by type first and then by subtype.
						int type = InfoManager.GetObjectType (objectItem.id);
						int subType = InfoManager.GetObjectSubType (objectItem.id);
						switch (type)
						{
                            case alrato.Type.Item:
							{
								ItemData itemData = ObjectTools.CreateBaseEntityData (objectItem.id) as ItemData;
								// Items are spawned through Item.Spawn rather than the generic
								// entity spawn.
								baseEntity = alrato.Item.Spawn (itemData, spawnItem.spawn, m_floor);
							}
							break;
                            // Entity
                            case alrato.Type.Props:
							switch (subType)
							{
                                case alrato.SubType.Props.Container:
								{
									// Containers get the entry's lock settings copied into their
									// data before spawning, the same fields the door spawner
									// copies.
									ContainerData containerData = ObjectTools.CreateBaseEntityData (objectItem.id) as ContainerData;
									containerData.lockType = objectItem.lockType;
									containerData.lockedType = objectItem.lockedType;
									containerData.lockId = objectItem.lockId;
									containerData.lockUid = objectItem.lockUid;
									containerData.lockLevel = objectItem.lockLevel;
									containerData.keyType = objectItem.keyType;
									baseEntity = ObjectTools.SpawnBaseEntity (containerData, spawnItem.spawn, m_floor);
								}
								break;
								default:
								// Any other props subtype goes through the generic entity spawn by
								// id.
								baseEntity = ObjectTools.SpawnBaseEntity (objectItem.id, spawnItem.spawn, m_floor);
								break;
							}
							break;
							default:
							// Any other object type goes through the generic entity spawn by id.
							baseEntity = ObjectTools.SpawnBaseEntity (objectItem.id, spawnItem.spawn, m_floor);
							break;
						}

						if (baseEntity != null)
						{
							baseEntity.spawnerUid = this.uid;
							// An empty configured uid is replaced with a generated one.
							baseEntity.uid = objectItem.uid.IsEmpty () ? Uid.Generate () : objectItem.uid;
							if (objectItem.randomInventory)
							{
								Entity entity = baseEntity as Entity;
								if (entity != null)
								{
									// The inventory is randomized only for Entity instances whose
									// info allows the Auto or Spawner random mode.
									RandomMode randomMode = entity.entityInfo.baseRandomMode;
									if (randomMode == RandomMode.Auto || randomMode == RandomMode.Spawner)
									{
										entity.RandomInventory (objectItem.randomItemSelector, true);
									}
								}
							}
							// Setup receives the full property dictionary, including the saveable
							// and update keys added above.
							baseEntity.Setup (properties);
						}
					}

					// Updates path creation.
					if (objectItem.updatePath && PathManager.instance != null)
					{
						// Bound centers are relative to the spawn point and are shifted by its
						// position, while sizes stay the same. For example, a center of (0,1,0) at
						// position (10,0,5) updates an area centered on (10,1,5). This also runs
						// for simple objects.
						for (int j = 0; j < bounds.Count; j++)
						{
							PathManager.instance.UpdatePathArea (new UpdatePathData (new Bounds (spawnItem.spawn.position + bounds [j].center, bounds [j].size), false));
						}
					}
				}
			}

			// The base Spawn runs after every pass that gets past the empty check.
			base.Spawn (parameters);
		}
		#endregion

		#region Extends from Spawner class members.
		/// <summary>
		/// 生成器类型。
		/// </summary>
		public override int type
		{
			get { return alrato.Type.ObjectSpawner; }
		}
		#endregion

		#region Defined only in ObjectSpawner class members.
		/// <summary>
		/// 物件列表。
		/// </summary>
		public List<ObjectItem> m_items = new List<ObjectItem> ();
		#endregion
	}
}
