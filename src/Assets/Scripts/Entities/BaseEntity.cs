/*
 * Ties a scene GameObject to its BaseEntityData in both directions: Spawn stores the data and
 * calls SetEntity on it, and Despawn undoes that link. SpawnEntity builds an entity from its
 * info's prefab or, failing that, on a new bare GameObject; Setup then applies placement
 * parameters. Serialize writes the data's dictionary plus position, rotation, floor, spawner and
 * update settings, while Deserialize reads back only the spawner uid and update_path. Info, uid
 * and name come from the data when there is one.
 */
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A scene object backed by a BaseEntityData: spawned and despawned by ObjectTools, saved by SceneManager.
	/// The type and sub-type numbers are those of the object ids (Kind).
	/// </summary>
	public abstract class BaseEntity : BaseObject
	{
		#region Types (= Kind)
		/// <summary>
		/// Taken from Kind, so these equal the type and sub-type parts of an object id; for
		/// example, id 303005 has type 3 (Enemy) and sub-type 3 (JackalJumper).
		/// </summary>
		public const int Player			= Kind.CHR;
		public const int Npc			= 2;
		public const int Enemy			= Kind.ENEMY;
		public const int Vehicle		= Kind.VEHICLE;
		public const int Effect			= Kind.EFFECT;
		public const int Item_t			= Kind.ITEM;
		public const int Bullet			= Kind.BULLET;
		public const int Props			= Kind.INTERACTIVE;
		public const int BaseEntity_t	= Kind.BASE_ENTITY;
		#endregion

		#region Base entity sub-types
		public const int Misc			= 0;
		public const int Door			= Kind.DOOR;
		#endregion

		#region Item sub-types
		public const int Weapon			= Kind.WEAPON;
		public const int Usable			= Kind.USABLE;
		public const int Ammo			= Kind.AMMO;
		public const int Armor			= Kind.ARMOR;
		public const int Bag			= Kind.BAG;
		public const int Gadget			= Kind.GADGET;
		public const int Unique			= Kind.UNIQUE;
		public const int ItemMisc		= Kind.MISC;
		#endregion

		#region Props sub-types
		public const int Conatiner		= Kind.CONTAINER;
		public const int Campfire		= Kind.CAMPFIRE;
		public const int RestingPlace	= Kind.RESTING_PLACE;
		public const int HiddenPlace	= Kind.HIDDEN_PLACE;
		public const int Radio			= Kind.RADIO;
		#endregion

		#region Enemy sub-types
		public const int Gaunt			= Kind.GAUNT;
		public const int Peircer		= Kind.PIERCER;
		public const int JackalJumper	= Kind.JUMPER;
		public const int Slink			= 4;
		#endregion

		#region Fields
		// >= 0: the entity is a part of another entity and is saved with it
		public int m_embeddedId = -1;

		protected BaseEntityData m_pBaseEntityData = null;

		protected Vector3 m_pSpawnPosition = Vector3.zero;
		protected Quaternion m_pSpawnRotation = Quaternion.identity;
		protected string m_pSpawnerUid = string.Empty;

		protected bool m_pIsSaveable = true;
		protected bool m_pUpdatePath = false;
		protected List<Bounds> m_pUpdateBounds = null;
		#endregion

		#region Spawn
		public virtual void Spawn(BaseEntityData data)
		{
			// The info is taken from the data only when none is set yet, so an info set earlier is
			// kept. SetEntity then links the data back to this entity.
			m_pBaseEntityData = data;

			if (data != null)
			{
				if (m_pInfo == null)
				{
					m_pInfo = data.baseEntityInfo;
				}

				data.SetEntity(this);
			}
		}

		public virtual void Despawn()
		{
			// Clears the data's link only while it still points here, so data already bound to
			// another entity keeps that binding.
			if (m_pBaseEntityData != null && m_pBaseEntityData.baseEntity == this)
			{
				m_pBaseEntityData.SetEntity(null);
			}

			m_pFloor = null;
		}

		public static bool Despawn(BaseEntity entity)
		{
			if (entity == null)
			{
				return false;
			}

			entity.Despawn();
			return true;
		}

		// Spawns the entity of the data from its prefab; when the info names no prefab that loads, or the prefab
		// is not an entity of the given component type, a bare GameObject with that component stands for it
		protected static BaseEntity SpawnEntity(BaseEntityData data, System.Type componentType, Vector3 pos, Quaternion rot, BuildingFloor floor)
		{
			if (data == null || data.baseEntityInfo == null)
			{
				return null;
			}

			BaseEntityInfo entityInfo = data.baseEntityInfo;
			BaseEntity entity = null;

			// The prefab is used only when the info names one and InfoManager can load it;
			// otherwise the bare path below runs.
			if (!entityInfo.prefab.IsEmpty() && InfoManager.GetPrefab(entityInfo) != null)
			{
				entity = ObjectTools.SpawnBaseEntity(data, pos, rot, floor);

				if (entity != null && !componentType.IsInstanceOfType(entity))
				{
					Log.Warning("Prefab of '" + entityInfo.id + " - " + entityInfo.name + "' has no " + componentType.Name + "; a bare one is used");
					ObjectTools.DespawnBaseEntity(entity);
					entity = null;
				}
			}

			if (entity == null)
			{
				GameObject go = new GameObject(entityInfo.name.IsEmpty() ? componentType.Name : entityInfo.name);
				go.transform.position = pos;
				go.transform.rotation = rot;

				// AddComponent with a type that is not a BaseEntity leaves the cast null; the new
				// GameObject is then destroyed and null is returned.
				entity = go.AddComponent(componentType) as BaseEntity;
				if (entity == null)
				{
					Tools.Destroy(go);
					return null;
				}

				// The info comes first, then the spawn pose, then Spawn(data) binds the data to
				// this entity; floor registration comes last.
				entity.Spawn((ObjectInfo)entityInfo);
				entity.spawnPosition = pos;
				entity.spawnRotation = rot;
				entity.Spawn(data);

				ObjectTools.TryAddEntityToFloorManagement(entity, floor);
			}

			return entity;
		}

		// Parameters of the placement (spawners, saved scenes): "saveable", "update_path", "update_bounds"
		public virtual void Setup(ValueDictionary parameters)
		{
			if (parameters == null)
			{
				return;
			}

			Value value;
			// Only bool values change the flags; a missing key or another type keeps the current
			// setting.
			if (parameters.TryGetValue("saveable", out value) && value.type == Value.TYPE_BOOL)
			{
				m_pIsSaveable = value.ToBool();
			}

			if (parameters.TryGetValue("update_path", out value) && value.type == Value.TYPE_BOOL)
			{
				m_pUpdatePath = value.ToBool();
			}

			if (parameters.TryGetValue("update_bounds", out value))
			{
				// Applied only when the value holds a List<Bounds>. The list is copied, so later
				// changes to the caller's list do not reach the entity.
				List<Bounds> bounds = value.ToObject() as List<Bounds>;
				if (bounds != null)
				{
					m_pUpdateBounds = new List<Bounds>(bounds);
				}
			}
		}
		#endregion

		#region Serialization
		// The data and where the entity stands; SceneManager reads these back
		public virtual Value Serialize()
		{
			if (m_pBaseEntityData == null)
			{
				return Value.invalid;
			}

			// Starts from the data's own dictionary. Rotation is stored as Euler angles, so a 90
			// degree turn about Y becomes (0, 90, 0).
			ValueDictionary node = m_pBaseEntityData.Serialize().ToDictionary();
			node["position"] = position;
			node["rotation"] = rotation.eulerAngles;

			// Floor and spawner uids are written only when non-empty, while update_path is always
			// written.
			if (!floorUid.IsEmpty())
			{
				node["floor_uid"] = floorUid;
			}

			if (!m_pSpawnerUid.IsEmpty())
			{
				node["spawner_uid"] = m_pSpawnerUid;
			}

			node["update_path"] = m_pUpdatePath;
			if (m_pUpdateBounds != null)
			{
				ValueList list = new ValueList();
				for (int i = 0; i < m_pUpdateBounds.Count; ++i)
				{
					list.Add(m_pUpdateBounds[i]);
				}
				node["update_bounds"] = list;
			}

			return node;
		}

		// The data itself is read by ObjectTools.CreateBaseEntityData; here what belongs to the placed entity
		public virtual bool Deserialize(Value value)
		{
			ValueDictionary dict = value.ToDictionary();
			if (dict == null)
			{
				return false;
			}

			// Missing keys keep the current values; position, rotation, floor and bounds are not
			// read here.
			m_pSpawnerUid = dict.GetValue<string>("spawner_uid", m_pSpawnerUid);
			m_pUpdatePath = dict.GetValue<bool>("update_path", m_pUpdatePath);

			return true;
		}
		#endregion

		#region Properties
		public override int objectType
		{
			get { return CoreObject.Entity; }
		}

		public override int type
		{
			get
			{
				BaseEntityInfo i = baseEntityInfo;
				return i != null ? i.type : 0;
			}
		}

		public virtual int subType
		{
			get
			{
				BaseEntityInfo i = baseEntityInfo;
				return i != null ? i.subType : 0;
			}
		}

		public BaseEntityData baseEntityData
		{
			get { return m_pBaseEntityData; }
		}

		public BaseEntityInfo baseEntityInfo
		{
			// Prefers the data's info. Without data it falls back to the object's own info, or
			// null when that is not a BaseEntityInfo.
			get { return m_pBaseEntityData != null ? m_pBaseEntityData.baseEntityInfo : m_pInfo as BaseEntityInfo; }
		}

		// The entity's name from its info (the GameObject's name when there is none)
		public new string name
		{
			get
			{
				ObjectInfo i = baseEntityInfo;
				return i != null && !i.name.IsEmpty() ? i.name : base.name;
			}
			set { base.name = value; }
		}

		public override string uid
		{
			get { return m_pBaseEntityData != null ? m_pBaseEntityData.uid : base.uid; }
			// Writes both the object's uid and the data's uid, since the getter reads the data's
			// uid when there is data.
			set
			{
				base.uid = value;
				if (m_pBaseEntityData != null)
				{
					m_pBaseEntityData.uid = value;
				}
			}
		}

		public virtual bool isDead
		{
			get { return false; }
		}

		public virtual bool isSaveable
		{
			get
			{
				ObjectInfo i = baseEntityInfo;
				// Both the placement flag and the info's flag must allow saving; with no info,
				// only the flag counts.
				return m_pIsSaveable && (i == null || i.isSaveable);
			}
		}

		public int embeddedId
		{
			get { return m_embeddedId; }
			set { m_embeddedId = value; }
		}

		public string spawnerUid
		{
			get { return m_pSpawnerUid; }
			// Null is stored as empty, so the IsEmpty checks in Serialize hold.
			set { m_pSpawnerUid = value == null ? string.Empty : value; }
		}

		public string floorUid
		{
			get { return m_pFloor != null ? m_pFloor.uid : string.Empty; }
		}

		public Vector3 spawnPosition
		{
			get { return m_pSpawnPosition; }
			set { m_pSpawnPosition = value; }
		}

		public Quaternion spawnRotation
		{
			get { return m_pSpawnRotation; }
			set { m_pSpawnRotation = value; }
		}

		public bool updatePath
		{
			get { return m_pUpdatePath; }
		}

		public List<Bounds> updateBounds
		{
			get { return m_pUpdateBounds; }
		}
		#endregion
	}
}
