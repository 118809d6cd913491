namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// The data of an entity with a body and, for those that carry things, an inventory.
	/// </summary>
	public class EntityData : BaseEntityData {
		public const int TYPE_VEHICLE = Kind.VEHICLE;

		// grams a character carries without bags when its info gives no "carried_weight"
		protected const int C_CHR_CARRIED_WEIGHT = 20000;
		// grams a container holds when its info gives no "carried_weight" (no limit)
		protected const int C_UNLIMITED_CARRIED_WEIGHT = int.MaxValue / 4;

		protected Inventory m_pInventory = null;

		public EntityData(EntityInfo info) : base(info) {
		}

		// ----------------------------------------------------------

		public virtual bool UseItem(InventoryItem item) {
			return false;
		}

		// The inventory's items were removed: the entity lets go of them
		public virtual void OnRemoveInventoryItems(List<InventoryItem> items) {
			Entity e = entity;
			if (e != null)
				e.OnRemoveInventoryItems(items);
		}

		// Items were added to the inventory or changed in it
		public virtual void OnUpdateInventoryItems(List<InventoryItem> items) {
			Entity e = entity;
			if (e != null)
				e.OnUpdateInventoryItems(items);
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public Inventory inventory { get { return m_pInventory; } }

		// What the entity can carry (grams)
		public virtual int carriedWeight {
			get {
				int d = entityInfo is ChrInfo ? C_CHR_CARRIED_WEIGHT : C_UNLIMITED_CARRIED_WEIGHT;
				return m_pInfo == null ? d : m_pInfo.GetValue<int>("carried_weight", d);
			}
		}

		// What the entity carries now (grams)
		public virtual int weight { get { return m_pInventory == null ? 0 : m_pInventory.weight; } }

		public bool isOverload { get { return m_pInventory != null && m_pInventory.isOverload; } }

		// The player can hide in it
		public virtual bool canHide { get { return false; } }
	}
}
