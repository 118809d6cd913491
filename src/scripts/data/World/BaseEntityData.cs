namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// The state of an entity apart from its GameObject: its info, uid, and what it turns into. Created by
	/// ObjectTools.CreateBaseEntityData, saved with the scene or the profile.
	/// </summary>
	public class BaseEntityData : ISerializable {
		protected BaseEntityInfo m_pInfo;
		protected string m_pUid = string.Empty;
		protected BaseEntity m_pEntity = null;
		protected bool m_pIsLoaded = false;

		public BaseEntityData(BaseEntityInfo info) {
			m_pInfo = info;
		}

		// ----------------------------------------------------------
		// Serializable Functions
		// ----------------------------------------------------------

		public virtual Value Serialize() {
			ValueDictionary dict = new ValueDictionary();
			dict["object_id"] = id;
			dict["uid"] = m_pUid == null ? string.Empty : m_pUid;
			return dict;
		}

		public virtual bool Deserialize(Value value) {
			ValueDictionary dict = value.ToDictionary();
			if (dict == null)
				return false;

			m_pUid = dict.GetValue<string>("uid", m_pUid);
			m_pIsLoaded = true;
			return true;
		}

		// ----------------------------------------------------------

		// Called each frame by the entity that holds the data
		public virtual void Update() {
		}

		// The data of what the entity turns into when used (placed item <-> item), null for nothing
		public virtual BaseEntityData CreateOnUseData() {
			int id = m_pInfo == null ? -1 : m_pInfo.transformOnUseId;
			if (id < 0)
				return null;

			return ObjectTools.CreateBaseEntityData(id);
		}

		// The data of what is left when the entity despawns (null for a simple object or nothing)
		public BaseEntityData CreateOnDespawnData() {
			BaseEntityInfo info = m_pInfo == null ? null : m_pInfo.transformOnDespawn as BaseEntityInfo;
			if (info == null)
				return null;

			return ObjectTools.CreateBaseEntityData(info);
		}

		// An item was put into (or taken from) one of the entity's slots
		public virtual void OnEquipInventorySlot(InventorySlot slot, InventoryItem item) {
		}

		// The entity that shows this data (set by BaseEntity.Spawn / Despawn)
		public void SetEntity(BaseEntity entity) {
			m_pEntity = entity;
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public int id { get { return m_pInfo == null ? -1 : m_pInfo.id; } }

		public string uid {
			get { return m_pUid; }
			set { m_pUid = value == null ? string.Empty : value; }
		}

		public BaseEntityInfo baseEntityInfo { get { return m_pInfo; } }
		public EntityInfo entityInfo { get { return m_pInfo as EntityInfo; } }

		public BaseEntity baseEntity { get { return m_pEntity; } }
		public Entity entity { get { return m_pEntity as Entity; } }

		// Read from a save (not a new object)
		public bool isLoaded { get { return m_pIsLoaded; } }

		public virtual bool canPickup { get { return false; } }
		public virtual float noiseDistance { get { return m_pInfo == null ? 0.0f : m_pInfo.noiseDistance; } }
	}
}
