/*
 * Base data for item kinds: keeps the piece count, the resource and its max, and the stored
 * energy, and saves them beside the entity fields. The constructor seeds resource and energy from
 * the info, so a fresh item starts full; loading then overwrites whatever keys the save holds.
 * Setters clamp at zero, and DecreaseQuantity refuses to go below it. Clone and CreateCookedItem
 * build new data through ObjectTools, Clone from this item's own saved form.
 */
namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// An item: how many (stackable items) or its resource (items stored separately), its energy, and the
	/// inventory entry that holds it.
	/// </summary>
	public class ItemData : EntityData {
		protected int m_pQuantity = 1;
		protected int m_pResource;
		protected int m_pMaxResource;
		protected float m_pEnergyResource;
		protected InventoryItem m_pInventoryItem = null;

		public ItemData(ItemInfo info) : base(info) {
			// Without an info the item has one resource unit and no energy.
			m_pMaxResource = info == null ? 1 : info.resource;
			m_pResource = m_pMaxResource;
			m_pEnergyResource = info == null ? 0.0f : info.energyResource;
		}

		// ----------------------------------------------------------
		// Serializable Functions
		// ----------------------------------------------------------

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();
			dict["quantity"] = m_pQuantity;
			dict["resource"] = m_pResource;
			dict["max_resource"] = m_pMaxResource;
			dict["energy_resource"] = m_pEnergyResource;
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			ValueDictionary dict = value.ToDictionary();
			// Each key falls back to the value already held, so a save missing a key keeps the
			// constructor's default.
			m_pQuantity = dict.GetValue<int>("quantity", m_pQuantity);
			m_pMaxResource = dict.GetValue<int>("max_resource", m_pMaxResource);
			m_pResource = dict.GetValue<int>("resource", m_pResource);
			m_pEnergyResource = dict.GetValue<float>("energy_resource", m_pEnergyResource);
			return true;
		}

		// ----------------------------------------------------------

		public bool DecreaseQuantity(int count) {
			// Refuses negative counts and more than is held, leaving quantity unchanged; e.g. with
			// 3 pieces, 4 fails, 3 leaves 0, and 0 succeeds without change.
			if (count < 0 || count > m_pQuantity)
				return false;

			m_pQuantity -= count;
			return true;
		}

		// A copy with a uid of its own
		public ItemData Clone() {
			// The copy is rebuilt from this item's saved form, so it carries quantity, resource
			// and energy; then a new uid is set.
			ItemData copy = ObjectTools.CreateBaseEntityData(id, Serialize()) as ItemData;
			if (copy != null)
				copy.uid = Uid.Generate();

			return copy;
		}

		// What the item becomes on a campfire (one piece), null when it does not cook
		public ItemData CreateCookedItem() {
			ItemInfo cooked = itemInfo == null ? null : itemInfo.cookedItem;
			if (cooked == null)
				return null;

			// The cooked item starts from its own info's defaults, with a single piece whatever
			// this stack holds.
			ItemData data = ObjectTools.CreateBaseEntityData(cooked) as ItemData;
			if (data != null)
				data.quantity = 1;

			return data;
		}

		/// <summary>
		/// Link back to the inventory entry holding this data; passing null clears it.
		/// </summary>
		public void SetInventoryItem(InventoryItem item) {
			m_pInventoryItem = item;
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public ItemInfo itemInfo { get { return entityInfo as ItemInfo; } }
		public InventoryItem inventoryItem { get { return m_pInventoryItem; } }
		public Item item { get { return entity as Item; } }

		public int quantity {
			get { return m_pQuantity; }
			set { m_pQuantity = Mathf.Max(0, value); }
		}

		public int resource {
			get { return m_pResource; }
			set { m_pResource = Mathf.Max(0, value); }
		}

		public int maxResource {
			get { return m_pMaxResource; }
			set { m_pMaxResource = Mathf.Max(0, value); }
		}

		public float energyResource {
			get { return m_pEnergyResource; }
			set { m_pEnergyResource = Mathf.Max(0.0f, value); }
		}

		/// <summary>
		/// The cap is the info's starting energy, so a recharge can at most refill to what a fresh
		/// item holds.
		/// </summary>
		public float maxEnergyResource { get { return itemInfo == null ? 0.0f : itemInfo.energyResource; } }

		public bool storedSeparately { get { return itemInfo != null && itemInfo.storedSeparately; } }
		public float cookingTime { get { return itemInfo == null ? 0.0f : itemInfo.cookingTime; } }

		// grams of all pieces
		public override int weight { get { return itemInfo == null ? 0 : itemInfo.weight * m_pQuantity; } }

		// grams the item lets its owner carry more (bags)
		public override int carriedWeight { get { return 0; } }

		public virtual bool isUsable { get { return false; } }

		// Thrown from a weapon slot
		public virtual bool isThrowable { get { return itemInfo != null && itemInfo.GetValue<bool>("throwable", false); } }

		public override bool canPickup { get { return true; } }
	}
}
