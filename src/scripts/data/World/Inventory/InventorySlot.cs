namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// An equipment slot: which kinds of items it takes, the inventory item in it and the object (Item) that
	/// stands for the item while it is equipped.
	/// Kinds: Weapon 1 (a throwable too, with the "throwable" flag), Gadget 2, Usable 3 (quick items), Armor 5
	/// (sub-kind: ArmorItemData.HEAD / BODY), Bag 7; none: any item (with the "cookable" flag: cookable items only).
	/// </summary>
	public class InventorySlot {
		public const int Weapon = 1;
		public const int Gadget = 2;
		public const int Usable = 3;
		public const int Armor = 5;
		public const int Bag = 7;

		protected int[] m_pTypes;
		protected int m_pSubType = -1;
		protected bool m_pThrowable = false;
		protected bool m_pCookable = false;

		protected InventoryItem m_pInventoryItem = null;
		protected Item m_pItem = null;
		protected Inventory m_pLastInventory = null;

		public InventorySlot() {
			m_pTypes = new int[0];
		}

		public InventorySlot(ValueDictionary flags) : this() {
			SetFlags(flags);
		}

		public InventorySlot(int type) {
			m_pTypes = new int[] { type };
		}

		public InventorySlot(int type, int subType) : this(type) {
			m_pSubType = subType;
		}

		public InventorySlot(int[] types) {
			m_pTypes = types == null ? new int[0] : types;
		}

		// "throwable": a weapon slot takes throwable items; "cookable": only items that cook
		public void SetFlags(ValueDictionary flags) {
			if (flags == null)
				return;

			m_pThrowable = flags.GetValue<bool>("throwable", m_pThrowable);
			m_pCookable = flags.GetValue<bool>("cookable", m_pCookable);
		}

		public bool CanEquip(InventoryItem item) {
			if (item == null)
				return true;

			if (item.data == null || item.info == null)
				return false;

			if (m_pCookable && !item.info.isCookable)
				return false;

			if (m_pTypes.Length == 0)
				return true;

			for (int i = 0; i < m_pTypes.Length; ++i) {
				if (Accepts(m_pTypes[i], item))
					return true;
			}

			return false;
		}

		protected bool Accepts(int type, InventoryItem item) {
			int subType = item.info.subType;

			switch (type) {
			case Weapon:
				return subType == Kind.WEAPON || (m_pThrowable && item.isThrowable);

			case Gadget:
				return subType == Kind.GADGET;

			case Usable:
				return subType == Kind.USABLE;

			case Armor: {
					if (subType != Kind.ARMOR)
						return false;

					ArmorItemData armor = item.data as ArmorItemData;
					return m_pSubType < 0 || (armor != null && armor.armorType == m_pSubType);
				}

			case Bag:
				return subType == Kind.BAG;
			}

			return false;
		}

		// Puts the item (and the object that stands for it) into the slot; it leaves any other slot
		public bool Equip(InventoryItem item, Item entity) {
			if (item == null) {
				Item old = Unequip();
				if (old != null)
					alrato.Item.Despawn(old);

				return true;
			}

			if (!CanEquip(item))
				return false;

			if (m_pInventoryItem != null && m_pInventoryItem != item) {
				Item old = Unequip();
				if (old != null && old != entity)
					alrato.Item.Despawn(old);
			}

			if (item.slot != null && item.slot != this) {
				Item old = item.slot.Unequip();
				if (old != null && old != entity)
					alrato.Item.Despawn(old);
			}

			m_pInventoryItem = item;
			m_pItem = entity;
			item.SetSlot(this);

			if (item.inventory != null)
				m_pLastInventory = item.inventory;

			return true;
		}

		// Empties the slot; returns the object that stood for the item (the caller despawns it)
		public Item Unequip() {
			Item entity = m_pItem;

			if (m_pInventoryItem != null && m_pInventoryItem.slot == this)
				m_pInventoryItem.SetSlot(null);

			m_pInventoryItem = null;
			m_pItem = null;

			return entity;
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public int[] types { get { return m_pTypes; } }
		public int subType { get { return m_pSubType; } }

		// uid of the equipped item, empty when the slot is empty
		public string uid { get { return m_pInventoryItem == null ? string.Empty : m_pInventoryItem.uid; } }

		public bool isEquiped { get { return m_pInventoryItem != null; } }
		public bool isActivated { get { return m_pItem != null && m_pItem.isActivated; } }
		public bool isThrowable { get { return m_pThrowable && m_pInventoryItem != null && m_pInventoryItem.isThrowable; } }
		public bool isUsable { get { return m_pInventoryItem != null && m_pInventoryItem.isUsable; } }
		public bool isCharged { get { return m_pInventoryItem != null && m_pInventoryItem.energyResource > 0.0f; } }
		public bool isCookable { get { return m_pCookable; } }

		public InventoryItem inventoryItem { get { return m_pInventoryItem; } }
		// The inventory of the equipped item (of the last one when empty)
		public Inventory inventory {
			get {
				if (m_pInventoryItem != null && m_pInventoryItem.inventory != null)
					return m_pInventoryItem.inventory;

				return m_pLastInventory;
			}
		}

		public ItemData itemData { get { return m_pInventoryItem == null ? null : m_pInventoryItem.data; } }
		public WeaponItemData weaponData { get { return itemData as WeaponItemData; } }
		public ArmorItemData armorData { get { return itemData as ArmorItemData; } }
		public UsableItemData usableData { get { return itemData as UsableItemData; } }

		public Item item { get { return m_pItem; } }
		public WeaponItem weapon { get { return m_pItem as WeaponItem; } }
		public FlashlightItem flashlight { get { return m_pItem as FlashlightItem; } }
	}
}
