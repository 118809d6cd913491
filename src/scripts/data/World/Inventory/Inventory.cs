namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// The items an entity carries, its money and the weight of it all. Stackable items of one kind make one entry;
	/// separately stored items an entry each. Tells its owner (EntityData) when items are added, changed or removed.
	/// </summary>
	public class Inventory : ISerializable {
		protected EntityData m_pOwner;
		protected List<InventoryItem> m_pItems = new List<InventoryItem>();
		protected int m_pMoney = 0;

		protected List<int> m_pExcludedTypes = new List<int>();
		protected List<int> m_pExcludedIds = null;

		public Inventory(EntityData owner) {
			m_pOwner = owner;
		}

		// ----------------------------------------------------------
		// Serializable Functions
		// ----------------------------------------------------------

		// {money, items: [item data, ...]}
		public Value Serialize() {
			ValueDictionary dict = new ValueDictionary();
			ValueList items = new ValueList();

			for (int i = 0; i < m_pItems.Count; ++i) {
				if (m_pItems[i].data != null)
					items.Add(m_pItems[i].data.Serialize());
			}

			dict["money"] = m_pMoney;
			dict["items"] = items;
			return dict;
		}

		// Replaces the contents with the saved ones (uids kept: equipment slots find their items by uid)
		public bool Deserialize(Value value) {
			ValueDictionary dict = value.ToDictionary();
			if (dict == null)
				return false;

			for (int i = 0; i < m_pItems.Count; ++i)
				m_pItems[i].SetInventory(null);
			m_pItems.Clear();

			m_pMoney = dict.GetValue<int>("money", 0);

			Value v;
			ValueList items = dict.TryGetValue("items", out v) ? v.ToList() : null;
			if (items == null)
				return true;

			List<InventoryItem> added = new List<InventoryItem>();
			for (int i = 0; i < items.Count; ++i) {
				int id = items[i].GetValue<int>("object_id", -1);
				ItemData data = ObjectTools.CreateBaseEntityData(id, items[i]) as ItemData;
				if (data == null) {
					Log.Warning("Inventory: unknown item " + id + " not loaded");
					continue;
				}

				InventoryItem item = new InventoryItem(data);
				Insert(item);
				added.Add(item);
			}

			NotifyUpdate(added);
			return true;
		}

		// ----------------------------------------------------------
		// Adding
		// ----------------------------------------------------------

		// Moves the item here from where it was (its inventory, its slot); stackable items join their stack.
		// Returns the entry that holds it now, null when it can't be added
		public InventoryItem Add(InventoryItem item) {
			return Add(item, false);
		}

		// checkWeight: refused when it would be more than the owner can carry
		public InventoryItem Add(InventoryItem item, bool checkWeight) {
			if (item == null || item.data == null)
				return null;

			if (item.inventory == this)
				return item;

			if (!CanAdd(item, checkWeight))
				return null;

			if (item.inventory != null && !item.inventory.Remove(item))
				return null;

			ReleaseSlot(item);

			InventoryItem result = Put(item, true);
			NotifyUpdate(result);
			return result;
		}

		public InventoryItem Add(ItemData data) {
			return Add(data, false);
		}

		public InventoryItem Add(ItemData data, bool checkWeight) {
			if (data == null)
				return null;

			return Add(data.inventoryItem != null ? data.inventoryItem : new InventoryItem(data), checkWeight);
		}

		// All or nothing when checkWeight; returns true when every item was added
		public bool Add(List<InventoryItem> items, bool checkWeight) {
			if (items == null || items.Count == 0)
				return false;

			if (checkWeight) {
				int w = 0;
				for (int i = 0; i < items.Count; ++i) {
					if (items[i] != null && items[i].inventory != this)
						w += items[i].weight;
				}

				if (weight + w > carriedWeight)
					return false;
			}

			bool all = true;
			for (int i = 0; i < items.Count; ++i) {
				if (Add(items[i], false) == null)
					all = false;
			}

			return all;
		}

		// Adds without any check; stackable items join their stack
		public InventoryItem AddImmediately(ItemData data) {
			if (data == null)
				return null;

			// One data can't be in two places: a data already in an inventory is copied
			InventoryItem item = data.inventoryItem;
			if (item != null && item.inventory != null) {
				ItemData copy = data.Clone();
				if (copy == null)
					return null;

				item = new InventoryItem(copy);
			}
			else if (item == null) {
				item = new InventoryItem(data);
			}

			InventoryItem result = Put(item, true);
			NotifyUpdate(result);
			return result;
		}

		public void AddImmediately(List<ItemData> items) {
			if (items == null)
				return;

			for (int i = 0; i < items.Count; ++i)
				AddImmediately(items[i]);
		}

		// Moves this very entry here (never merged into a stack: it keeps its identity, e.g. to be equipped)
		public InventoryItem AddImmediately(InventoryItem item) {
			if (item == null || item.data == null)
				return null;

			if (item.inventory == this)
				return item;

			if (item.inventory != null)
				item.inventory.Remove(item);

			Put(item, false);
			NotifyUpdate(item);
			return item;
		}

		public bool CanAdd(InventoryItem item, bool checkWeight) {
			return item != null && CanAdd(item, item.quantity, checkWeight);
		}

		public bool CanAdd(InventoryItem item, int amount, bool checkWeight) {
			if (item == null || item.data == null || amount <= 0)
				return false;

			if (item.inventory == this || !checkWeight)
				return true;

			int w = item.info == null ? 0 : item.info.weight * (item.storedSeparately ? 1 : amount);
			return weight + w <= carriedWeight;
		}

		// Moves everything (and the money) from the other inventory here
		public bool TakeAllFrom(Inventory other) {
			if (other == null || other == this)
				return false;

			bool taken = other.m_pMoney > 0;
			m_pMoney += other.m_pMoney;
			other.m_pMoney = 0;

			List<InventoryItem> items = new List<InventoryItem>(other.m_pItems);
			for (int i = 0; i < items.Count; ++i) {
				if (Add(items[i], false) != null)
					taken = true;
			}

			return taken;
		}

		// ----------------------------------------------------------
		// Removing
		// ----------------------------------------------------------

		public bool Remove(InventoryItem item) {
			if (item == null || item.inventory != this)
				return false;

			Remove(new List<InventoryItem>() { item });
			return true;
		}

		public bool Remove(List<InventoryItem> items) {
			if (items == null)
				return false;

			List<InventoryItem> removed = new List<InventoryItem>();
			for (int i = 0; i < items.Count; ++i) {
				InventoryItem item = items[i];
				if (item != null && item.inventory == this && !removed.Contains(item)) {
					Detach(item);
					removed.Add(item);
				}
			}

			if (removed.Count == 0)
				return false;

			NotifyRemove(removed);

			// The owner's slots let go of their items above; no entry stays in a slot without an inventory
			for (int i = 0; i < removed.Count; ++i)
				ReleaseSlot(removed[i]);

			return true;
		}

		// Takes the quantities of the items away (recipes, campfire kindling, ammunition); nothing when short
		public bool Remove(List<ItemResource> resources) {
			if (resources == null)
				return false;

			Dictionary<int, int> needs = new Dictionary<int, int>();
			Dictionary<int, ItemInfo> infos = new Dictionary<int, ItemInfo>();
			for (int i = 0; i < resources.Count; ++i) {
				ItemResource r = resources[i];
				if (r == null || r.item == null || r.quantity <= 0)
					continue;

				int need;
				needs.TryGetValue(r.item.id, out need);
				needs[r.item.id] = need + r.quantity;
				infos[r.item.id] = r.item;
			}

			foreach (KeyValuePair<int, int> need in needs) {
				List<InventoryItem> items;
				if (FindAll(infos[need.Key], out items) < need.Value)
					return false;
			}

			List<InventoryItem> removed = new List<InventoryItem>();
			List<InventoryItem> updated = new List<InventoryItem>();

			foreach (KeyValuePair<int, int> need in needs) {
				int left = need.Value;

				// Entries not in a slot are taken first
				List<InventoryItem> items = m_pItems.FindAll(item => item.id == need.Key);
				items.Sort((a, b) => a.isEquiped.CompareTo(b.isEquiped));

				for (int i = 0; i < items.Count && left > 0; ++i) {
					InventoryItem item = items[i];
					int take = item.storedSeparately ? 1 : Mathf.Min(left, item.quantity);

					if (item.storedSeparately || take >= item.quantity) {
						removed.Add(item);
					}
					else {
						item.data.quantity -= take;
						updated.Add(item);
					}

					left -= take;
				}
			}

			for (int i = 0; i < removed.Count; ++i)
				Detach(removed[i]);

			if (removed.Count > 0) {
				NotifyRemove(removed);

				for (int i = 0; i < removed.Count; ++i)
					ReleaseSlot(removed[i]);
			}

			if (updated.Count > 0)
				NotifyUpdate(updated);

			return true;
		}

		public void Clear() {
			Remove(new List<InventoryItem>(m_pItems));
		}

		// Splits count pieces off a stack; the part is in no inventory. A whole stack (or a separately stored
		// item) is taken out of its inventory as it is
		public static InventoryItem Subtract(InventoryItem item, int count) {
			if (item == null || item.data == null || count <= 0)
				return null;

			if (item.storedSeparately || count >= item.quantity) {
				if (item.inventory != null && !item.inventory.Remove(item))
					return null;

				return item;
			}

			ItemData part = item.data.Clone();
			if (part == null)
				return null;

			part.quantity = count;
			item.data.quantity -= count;
			item.Update();

			return new InventoryItem(part);
		}

		// ----------------------------------------------------------
		// Finding
		// ----------------------------------------------------------

		public InventoryItem Find(string uid) {
			if (uid.IsEmpty())
				return null;

			return m_pItems.Find(item => item.uid == uid);
		}

		public InventoryItem Find(int id) {
			return m_pItems.Find(item => item.id == id);
		}

		public InventoryItem Find(ItemInfo info) {
			return info == null ? null : Find(info.id);
		}

		// The first entry of one of the items
		public InventoryItem Find(List<ItemInfo> infos) {
			if (infos == null)
				return null;

			return m_pItems.Find(item => infos.Exists(info => info != null && info.id == item.id));
		}

		// All entries of the item; returns how many pieces they make
		public int FindAll(ItemInfo info, out List<InventoryItem> items) {
			return FindAll(info == null ? -1 : info.id, out items);
		}

		public int FindAll(int id, out List<InventoryItem> items) {
			items = m_pItems.FindAll(item => item.id == id);

			int count = 0;
			for (int i = 0; i < items.Count; ++i)
				count += items[i].quantity;

			return count;
		}

		// What the "items" list leaves out: item sub-types (Kind) and ids (null: the internal items)
		public void SetExcludedFilter(List<int> excludedItemTypes, List<int> excludedIds) {
			m_pExcludedTypes = excludedItemTypes == null ? new List<int>() : new List<int>(excludedItemTypes);
			m_pExcludedIds = excludedIds == null ? null : new List<int>(excludedIds);
		}

		// ----------------------------------------------------------
		// Internal
		// ----------------------------------------------------------

		// Called by InventoryItem.Update
		public void UpdateItem(InventoryItem item) {
			if (item == null || item.inventory != this)
				return;

			if (item.isUsedUp)
				Remove(item);
			else
				NotifyUpdate(item);
		}

		protected InventoryItem Put(InventoryItem item, bool merge) {
			if (merge && !item.storedSeparately) {
				InventoryItem stack = m_pItems.Find(i => i != item && i.id == item.id && !i.storedSeparately);
				if (stack != null) {
					stack.data.quantity += item.quantity;
					return stack;
				}
			}

			Insert(item);
			return item;
		}

		protected void Insert(InventoryItem item) {
			if (!m_pItems.Contains(item))
				m_pItems.Add(item);

			item.SetInventory(this);
		}

		protected void Detach(InventoryItem item) {
			m_pItems.Remove(item);
			item.SetInventory(null);
		}

		protected static void ReleaseSlot(InventoryItem item) {
			if (item.slot == null)
				return;

			Item entity = item.slot.Unequip();
			if (entity != null)
				alrato.Item.Despawn(entity);
		}

		protected void NotifyUpdate(InventoryItem item) {
			if (item != null)
				NotifyUpdate(new List<InventoryItem>() { item });
		}

		protected void NotifyUpdate(List<InventoryItem> items) {
			if (m_pOwner != null && items.Count > 0)
				m_pOwner.OnUpdateInventoryItems(items);
		}

		protected void NotifyRemove(List<InventoryItem> items) {
			if (m_pOwner != null && items.Count > 0)
				m_pOwner.OnRemoveInventoryItems(items);
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public EntityData owner { get { return m_pOwner; } }

		// The entries the filter shows
		public InventoryList items {
			get {
				List<int> ids = m_pExcludedIds != null ? m_pExcludedIds : Consts.ITEM_FILTER_INTERNAL_IDS;
				InventoryList list = new InventoryList();

				for (int i = 0; i < m_pItems.Count; ++i) {
					InventoryItem item = m_pItems[i];
					if (ids != null && ids.Contains(item.id))
						continue;

					if (item.info != null && m_pExcludedTypes.Contains(item.info.subType))
						continue;

					list.Add(item);
				}

				return list;
			}
		}

		// Every entry
		public List<InventoryItem> allItems { get { return m_pItems; } }
		public int count { get { return m_pItems.Count; } }

		public int money {
			get { return m_pMoney; }
			set { m_pMoney = Mathf.Max(0, value); }
		}

		// grams carried
		public int weight {
			get {
				int w = 0;
				for (int i = 0; i < m_pItems.Count; ++i)
					w += m_pItems[i].weight;

				return w;
			}
		}

		// grams the owner can carry
		public int carriedWeight { get { return m_pOwner == null ? int.MaxValue : m_pOwner.carriedWeight; } }

		public bool isOverload { get { return weight > carriedWeight; } }
	}
}
