namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// An entry of an inventory: an item (ItemData) with the inventory and the equipment slot it is in.
	/// </summary>
	public class InventoryItem {
		protected ItemData m_pData;
		protected Inventory m_pInventory = null;
		protected InventorySlot m_pSlot = null;

		public InventoryItem(ItemData data) {
			m_pData = data;
			if (data != null)
				data.SetInventoryItem(this);
		}

		// The item's state changed (used, charged): an empty item leaves its inventory, others are shown anew
		public void Update() {
			if (m_pInventory != null)
				m_pInventory.UpdateItem(this);
		}

		public bool DecreaseQuantity(int count) {
			if (m_pData == null || count < 0 || count > m_pData.quantity)
				return false;

			m_pData.quantity -= count;
			Update();
			return true;
		}

		public bool DecreaseResource(int count) {
			if (m_pData == null || count < 0 || count > m_pData.resource)
				return false;

			m_pData.resource -= count;
			Update();
			return true;
		}

		public void SetInventory(Inventory inventory) {
			m_pInventory = inventory;
		}

		public void SetSlot(InventorySlot slot) {
			m_pSlot = slot;
		}

		public override string ToString() {
			return name + (storedSeparately ? string.Empty : " x" + quantity);
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public ItemData data { get { return m_pData; } }
		public ItemInfo info { get { return m_pData == null ? null : m_pData.itemInfo; } }
		public UsableItemData usableItem { get { return m_pData as UsableItemData; } }

		public Inventory inventory { get { return m_pInventory; } }
		public InventorySlot slot { get { return m_pSlot; } }

		public int id { get { return m_pData == null ? -1 : m_pData.id; } }
		public string uid { get { return m_pData == null ? string.Empty : m_pData.uid; } }
		public string name { get { return info == null ? string.Empty : info.name; } }

		public int quantity { get { return m_pData == null ? 0 : m_pData.quantity; } }
		public int resource { get { return m_pData == null ? 0 : m_pData.resource; } }
		public int maxResource { get { return m_pData == null ? 0 : m_pData.maxResource; } }
		public float energyResource { get { return m_pData == null ? 0.0f : m_pData.energyResource; } }
		public float maxEnergyResource { get { return m_pData == null ? 0.0f : m_pData.maxEnergyResource; } }

		public float resourceNormalized {
			get { return maxResource <= 0 ? 0.0f : Mathf.Clamp01((float)resource / (float)maxResource); }
		}

		public float energyResourceNormalized {
			get { return maxEnergyResource <= 0.0f ? 0.0f : Mathf.Clamp01(energyResource / maxEnergyResource); }
		}

		// grams
		public int weight { get { return m_pData == null ? 0 : m_pData.weight; } }

		public bool storedSeparately { get { return m_pData != null && m_pData.storedSeparately; } }
		public bool isEquiped { get { return m_pSlot != null; } }
		public bool isUsable { get { return m_pData != null && m_pData.isUsable; } }
		public bool isThrowable { get { return m_pData != null && m_pData.isThrowable; } }

		// Set up in the world when used (campfire kit, radio)
		public bool isPlaceable {
			get {
				UsableItemData usable = usableItem;
				return usable != null && usable.usageType == UsageType.OnTarget;
			}
		}

		// Can be broken down into parts
		public bool isBreakable { get { return !ItemTools.GetBreakResources(info).IsEmpty(); } }

		// Runs on energy that the items named in its info's "energy_items" give
		public bool isRechargeable { get { return maxEnergyResource > 0.0f && !ItemTools.GetEnergyItems(info).IsEmpty(); } }

		// Nothing is left of it (quantity 0, or a separately stored item worn out)
		public bool isUsedUp {
			get { return m_pData == null || m_pData.quantity <= 0 || (storedSeparately && m_pData.maxResource > 0 && m_pData.resource <= 0); }
		}
	}
}
