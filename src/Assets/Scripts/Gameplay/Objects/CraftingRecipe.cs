/*
 * Crafting data read from parameter dictionaries: ItemResource pairs an item info with a count,
 * CraftingCategory a name with an id, and CraftingRecipe a made item, its quantity and its
 * ingredients. A recipe keeps its parameters and resolves the item and ingredients only in
 * Prepare, so until Prepare runs item is null and resources is empty.
 */
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// A quantity of an item: a recipe ingredient, a campfire's kindling, a random find.
	/// </summary>
	public class ItemResource
	{
		protected ItemInfo m_pItem;
		protected int m_pQuantity;

		public ItemResource(ItemInfo item, int quantity)
		{
			m_pItem = item;
			m_pQuantity = quantity;
		}

		// [{"item": id, "quantity": n}, ...]; unknown items are left out
		public static List<ItemResource> Parse(Value list)
		{
			List<ItemResource> resources = new List<ItemResource>();
			ValueList values = list.ToList();
			// When ToList returns null, the result is an empty list rather than an error.
			if (values == null)
			{
				return resources;
			}
			foreach (Value v in values)
			{
				ItemInfo item = InfoManager.GetItemInfo(v.GetValue<int>("item", -1));
				if (item == null)
				{
					Log.Warning("Unknown item in resources: " + v.GetValue<int>("item", -1));
					continue;
				}
				// A missing quantity counts as 1, so an entry with only an item id yields one
				// piece.
				resources.Add(new ItemResource(item, v.GetValue<int>("quantity", 1)));
			}
			return resources;
		}

		public ItemInfo item { get { return m_pItem; } }
		public int quantity { get { return m_pQuantity; } }
	}

	public class CraftingCategory
	{
		protected int m_pID;
		protected string m_pName;

		public CraftingCategory(int id, ValueDictionary parameters)
		{
			m_pID = id;
			m_pName = parameters.GetValue<string>("name", string.Empty);
		}

		public int id { get { return m_pID; } }
		public string name { get { return m_pName; } }
	}

	/// <summary>
	/// Makes "quantity" of "item" from "resources"; listed under "category".
	/// </summary>
	public class CraftingRecipe
	{
		protected int m_pID;
		protected string m_pName;
		protected int m_pCategoryId;
		protected int m_pItemId;
		protected int m_pQuantity;
		protected ValueDictionary m_pParameters;
		protected ItemInfo m_pItem;
		protected List<ItemResource> m_pResources = new List<ItemResource>();

		public CraftingRecipe(int id, ValueDictionary parameters)
		{
			m_pID = id;
			m_pParameters = parameters;
			m_pItemId = parameters.GetValue<int>("item", -1);
			m_pCategoryId = parameters.GetValue<int>("category", -1);
			m_pQuantity = parameters.GetValue<int>("quantity", 1);
			m_pName = parameters.GetValue<string>("name", string.Empty);
		}

		/// <summary>
		/// Each call looks the item up again and replaces the resources list. The name falls back
		/// to the made item's name only when the recipe's own name is empty and the item is known;
		/// an unknown item is logged and left null, but its ingredients are still parsed.
		/// </summary>
		public void Prepare()
		{
			m_pItem = InfoManager.GetItemInfo(m_pItemId);
			if (m_pItem == null)
			{
				Log.Warning("Crafting recipe " + m_pID + " makes an unknown item " + m_pItemId);
			}
			else if (m_pName.IsEmpty())
			{
				m_pName = m_pItem.name;
			}

			Value resources;
			m_pResources = m_pParameters.TryGetValue("resources", out resources) ? ItemResource.Parse(resources) : new List<ItemResource>();
		}

		public int id { get { return m_pID; } }
		public string name { get { return m_pName; } }
		public int categoryId { get { return m_pCategoryId; } }
		public ItemInfo item { get { return m_pItem; } }
		public int quantity { get { return m_pQuantity; } }
		public List<ItemResource> resources { get { return m_pResources; } }
	}
}
