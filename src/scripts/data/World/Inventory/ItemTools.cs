namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Item jobs: random finds, holding an item, recharging, crafting and breaking items down, attack kinds.
	/// </summary>
	public static class ItemTools {

		// ----------------------------------------------------------
		// Creation
		// ----------------------------------------------------------

		// The finds of one scheme of the selector, as item data (separately stored items one data a piece)
		public static bool GetRandomItems(ItemRandomSchemeSelector selector, out List<ItemData> items) {
			items = new List<ItemData>();
			if (selector == null)
				return false;

			List<ItemResource> resources = selector.GetRandomItems();
			for (int i = 0; i < resources.Count; ++i)
				CreateItems(resources[i].item, resources[i].quantity, items);

			return items.Count > 0;
		}

		// quantity pieces of the item: one data for a stack, one data a piece for separately stored items
		public static void CreateItems(ItemInfo info, int quantity, List<ItemData> items) {
			if (info == null || quantity <= 0)
				return;

			int count = info.storedSeparately ? quantity : 1;
			for (int i = 0; i < count; ++i) {
				ItemData data = ObjectTools.CreateBaseEntityData(info) as ItemData;
				if (data == null)
					return;

				data.quantity = info.storedSeparately ? 1 : quantity;
				items.Add(data);
			}
		}

		// ----------------------------------------------------------
		// Holding
		// ----------------------------------------------------------

		// Puts the item into a hand (pivot): it follows the pivot, without physics
		public static void AttachTo(Transform parent, Item item, Vector3 localPosition, Quaternion localRotation) {
			if (item == null)
				return;

			item.SetAttached(true);

			Transform t = item.transform;
			t.parent = parent;
			t.localPosition = localPosition;
			t.localRotation = localRotation;
		}

		// ----------------------------------------------------------
		// Energy
		// ----------------------------------------------------------

		// Ids of the items that give the item energy (its info's "energy_items")
		public static List<int> GetEnergyItems(ItemInfo info) {
			if (info == null)
				return new List<int>();

			ValueList list = info.GetValue<ValueList>("energy_items", null);
			return list == null ? new List<int>() : list.ToList<int>();
		}

		public static bool RechargeItem(InventoryItem item) {
			return RechargeItem(item, 1);
		}

		// Recharges the item with the first energy item in its inventory
		public static bool RechargeItem(InventoryItem item, int quantity) {
			if (item == null || item.inventory == null)
				return false;

			List<int> ids = GetEnergyItems(item.info);
			for (int i = 0; i < ids.Count; ++i) {
				InventoryItem energy = item.inventory.Find(ids[i]);
				if (energy != null && energy != item && RechargeItem(item, energy, quantity))
					return true;
			}

			return false;
		}

		// Recharges the item with quantity pieces of the energy item (a separately stored one gives all it holds)
		public static bool RechargeItem(InventoryItem item, InventoryItem energy, int quantity) {
			if (item == null || energy == null || item == energy || quantity <= 0 || item.data == null || energy.data == null)
				return false;

			if (!GetEnergyItems(item.info).Contains(energy.id))
				return false;

			float max = item.maxEnergyResource;
			if (max <= 0.0f || item.energyResource >= max)
				return false;

			float gained;
			if (energy.storedSeparately) {
				gained = energy.energyResource;
				if (gained <= 0.0f)
					return false;

				if (energy.inventory != null)
					energy.inventory.Remove(energy);
			}
			else {
				int count = Mathf.Min(quantity, energy.quantity);
				gained = energy.info.energyResource * count;
				if (count <= 0 || !energy.DecreaseQuantity(count))
					return false;
			}

			item.data.energyResource = Mathf.Min(max, item.data.energyResource + gained);
			item.Update();

			return true;
		}

		// ----------------------------------------------------------
		// Crafting
		// ----------------------------------------------------------

		// Makes the recipe amount times in the inventory: takes the ingredients, adds the products
		public static bool CraftItem(Inventory inventory, CraftingData data, int amount, out List<InventoryItem> items) {
			items = new List<InventoryItem>();

			if (inventory == null || data == null || data.recipe == null || data.recipe.item == null || amount <= 0)
				return false;

			List<ItemResource> needs = new List<ItemResource>();
			List<ItemResource> resources = data.recipe.resources;
			for (int i = 0; i < resources.Count; ++i)
				needs.Add(new ItemResource(resources[i].item, resources[i].quantity * amount));

			if (!inventory.Remove(needs))
				return false;

			List<ItemData> products = new List<ItemData>();
			CreateItems(data.recipe.item, Mathf.Max(1, data.recipe.quantity) * amount, products);

			for (int i = 0; i < products.Count; ++i) {
				InventoryItem item = inventory.Add(products[i]);
				if (item != null && !items.Contains(item))
					items.Add(item);
			}

			return items.Count > 0;
		}

		// ----------------------------------------------------------
		// Breaking down
		// ----------------------------------------------------------

		// What one piece of the item breaks into (its info's "break_items": [{item, quantity}, ...])
		public static List<ItemResource> GetBreakResources(ItemInfo info) {
			if (info == null)
				return new List<ItemResource>();

			ValueList list = info.GetValue<ValueList>("break_items", null);
			return list == null ? new List<ItemResource>() : ItemResource.Parse(list.ToValue());
		}

		// Breaks amount pieces of the item into its parts, which go into the item's inventory
		public static bool BreakItem(InventoryItem item, int amount, out List<InventoryItem> items) {
			items = new List<InventoryItem>();

			if (item == null || item.inventory == null || amount <= 0)
				return false;

			List<ItemResource> parts = GetBreakResources(item.info);
			if (parts.Count == 0)
				return false;

			Inventory inventory = item.inventory;
			amount = item.storedSeparately ? 1 : Mathf.Min(amount, item.quantity);

			if (!item.DecreaseQuantity(amount))
				return false;

			List<ItemData> products = new List<ItemData>();
			for (int i = 0; i < parts.Count; ++i)
				CreateItems(parts[i].item, parts[i].quantity * amount, products);

			for (int i = 0; i < products.Count; ++i) {
				InventoryItem added = inventory.Add(products[i]);
				if (added != null && !items.Contains(added))
					items.Add(added);
			}

			return true;
		}

		// ----------------------------------------------------------
		// Attacks
		// ----------------------------------------------------------

		// -1 unarmed: a blow; 1 melee weapon; 6 a throw; firearms shoot
		public static AttackType GetWeaponAttackType(int weaponType) {
			switch (weaponType) {
			case -1:
				return AttackType.Melee;

			case 1:
				return AttackType.MeleeWeapon;

			case 6:
				return AttackType.RangedNotInterruptible;

			default:
				return AttackType.RangedInterruptible;
			}
		}
	}
}
