namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// A recipe as an inventory can make it: each ingredient with what there is of it, and how many times the
	/// recipe can be made.
	/// </summary>
	public class CraftingData {
		public CraftingRecipe recipe;
		public List<CraftingIngredient> ingredients = new List<CraftingIngredient>();
		public int maxQuantity = 0;

		public bool isCraftable { get { return recipe != null && maxQuantity > 0; } }
	}

	/// <summary>
	/// One ingredient of a recipe: the item, how many the recipe needs and how many there are.
	/// </summary>
	public class CraftingIngredient {
		protected ItemInfo m_pItemInfo;
		protected List<InventoryItem> m_pItems;
		protected int m_pQuantity;
		protected int m_pRequiredQuantity;

		// The entries of the inventory that have it (have: pieces in all of them)
		public CraftingIngredient(List<InventoryItem> items, int have, int need) {
			m_pItems = items == null ? new List<InventoryItem>() : items;
			m_pItemInfo = m_pItems.Count > 0 ? m_pItems[0].info : null;
			m_pQuantity = have;
			m_pRequiredQuantity = need;
		}

		// An ingredient there is none of
		public CraftingIngredient(ItemInfo item, int need) {
			m_pItems = new List<InventoryItem>();
			m_pItemInfo = item;
			m_pQuantity = 0;
			m_pRequiredQuantity = need;
		}

		public ItemInfo itemInfo { get { return m_pItemInfo; } }
		public List<InventoryItem> items { get { return m_pItems; } }
		public int quantity { get { return m_pQuantity; } }
		public int requiredQuantity { get { return m_pRequiredQuantity; } }
		public bool isEnough { get { return m_pQuantity >= m_pRequiredQuantity; } }
	}
}
