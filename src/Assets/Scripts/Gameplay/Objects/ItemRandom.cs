using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// One possible find ("random_items" / "items"): an item, its quantity (an int or a {"#vector2i": [min, max]}
	/// range, both ends included) and the probability it is found at all.
	/// </summary>
	public class ItemRandomElement
	{
		protected int m_pID;
		protected int m_pItemId;
		protected Vector2i m_pQuantity;
		protected float m_pProbability;

		public ItemRandomElement(int id, Value parameters)
		{
			m_pID = id;
			m_pItemId = parameters.GetValue<int>("item", -1);
			m_pQuantity = ReadRange(parameters, "quantity");
			m_pProbability = parameters.GetValue<float>("probability", 1.0f);
		}

		public static Vector2i ReadRange(Value parameters, string name)
		{
			ValueDictionary d = parameters.ToDictionary();
			Value v;
			if (d == null || !d.TryGetValue(name, out v))
			{
				return new Vector2i(1, 1);
			}
			if (v.type == Value.TYPE_VECTOR2I)
			{
				return v.ToVector2i();
			}
			return new Vector2i(v.ToInt(), v.ToInt());
		}

		// null when the roll fails or the item is unknown
		public ItemResource GetRandomItem()
		{
			if (item == null || Random.value >= m_pProbability)
			{
				return null;
			}
			return new ItemResource(item, Random.Range(m_pQuantity.x, m_pQuantity.y + 1));
		}

		public int id { get { return m_pID; } }
		public ItemInfo item { get { return InfoManager.GetItemInfo(m_pItemId); } }
		public Vector2i quantity { get { return m_pQuantity; } }
		public float probability { get { return m_pProbability; } }
	}

	/// <summary>
	/// A loot table ("schemes"): "count" of its "elements" (an int or a range; all when absent), each tried once.
	/// </summary>
	public class ItemRandomScheme
	{
		protected int m_pID;
		protected List<int> m_pElementIds;
		protected Vector2i m_pCount;

		public ItemRandomScheme(int id, Value parameters)
		{
			m_pID = id;
			Value elements;
			m_pElementIds = parameters.ToDictionary().TryGetValue("elements", out elements) ? elements.ToList<int>() : new List<int>();
			m_pCount = parameters.Contains("count") ? ItemRandomElement.ReadRange(parameters, "count") : new Vector2i(m_pElementIds.Count, m_pElementIds.Count);
		}

		public List<ItemResource> GetRandomItems()
		{
			List<ItemRandomElement> pool = elements;
			int count = Mathf.Min(Random.Range(m_pCount.x, m_pCount.y + 1), pool.Count);

			List<ItemResource> items = new List<ItemResource>();
			for (int i = 0; i < count; ++i)
			{
				int index = Random.Range(0, pool.Count);
				ItemResource item = pool[index].GetRandomItem();
				pool.RemoveAt(index);
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}

		public int id { get { return m_pID; } }

		public List<ItemRandomElement> elements
		{
			get
			{
				List<ItemRandomElement> list = new List<ItemRandomElement>();
				foreach (int elementId in m_pElementIds)
				{
					ItemRandomElement element = InfoManager.GetItemRandomElement(elementId);
					if (element != null)
					{
						list.Add(element);
					}
				}
				return list;
			}
		}
	}

	/// <summary>
	/// Chooses one scheme by weight ("scheme_selectors": {"schemes": [{"scheme": id, "weight": w}, ...]}).
	/// </summary>
	public class ItemRandomSchemeSelector
	{
		protected int m_pID;
		protected List<int> m_pSchemeIds = new List<int>();
		protected List<float> m_pWeights = new List<float>();

		public ItemRandomSchemeSelector(int id, Value parameters)
		{
			m_pID = id;
			Value schemes;
			if (!parameters.ToDictionary().TryGetValue("schemes", out schemes))
			{
				return;
			}
			foreach (Value scheme in schemes.ToList())
			{
				m_pSchemeIds.Add(scheme.GetValue<int>("scheme", -1));
				m_pWeights.Add(scheme.GetValue<float>("weight", 1.0f));
			}
		}

		public ItemRandomScheme Select()
		{
			float total = 0.0f;
			for (int i = 0; i < m_pWeights.Count; ++i)
			{
				total += m_pWeights[i];
			}

			float roll = Random.value * total;
			for (int i = 0; i < m_pSchemeIds.Count; ++i)
			{
				roll -= m_pWeights[i];
				if (roll < 0.0f || i == m_pSchemeIds.Count - 1)
				{
					return InfoManager.GetItemRandomScheme(m_pSchemeIds[i]);
				}
			}
			return null;
		}

		// the finds of one scheme chosen by weight
		public List<ItemResource> GetRandomItems()
		{
			ItemRandomScheme scheme = Select();
			return scheme == null ? new List<ItemResource>() : scheme.GetRandomItems();
		}

		public int id { get { return m_pID; } }
	}
}
