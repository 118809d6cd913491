/*
 * Handles a craft slot that shows one inventory item through a single UIDragableItem and keeps a
 * count of its own. Set assigns the item and then the quantity, which is written to the dragable
 * item's label only for items that are not stored separately. Awake links the dragable item back
 * to this slot, and UpdateSlot asks it to refresh its display.
 */
using UnityEngine;

namespace alrato
{
    public class UISlotCraft : UISlot
    {
        [SerializeField] private UIDragableItem m_pItem;
        private int m_pQuantity;

        public InventoryItem item
        {
            get
            {
                return m_pItem == null ? null : m_pItem.item;
            }
            private set
            {

                // Without a dragable item, the assignment is ignored; null clears the item through
                // ResetItem.
                if (m_pItem == null)
                {
                    return;
                }
                if (value == null)
                    m_pItem.ResetItem();
                else
                    m_pItem.item = value;
            }
        }

        public int quantity
        {
            get
            {
                return m_pQuantity;
            }
            // Negative values are ignored. Zero is stored, but an error is logged if an item is
            // still set.
            private set
            {
                if (value < 0)
                {
                    return;
                }
                m_pQuantity = value;
                if (m_pQuantity == 0)
                {
                    if (item != null)
                    {
                        Log.Error("Quantity can't be 0 if item is not null!");
                    }
                }
                else if (item.storedSeparately == false)
                {
                    m_pItem.quantityLabel.text = m_pQuantity.ToString();
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (m_pItem == null)
            {
                Debug.LogError("Craft item slot has no assigned UIDragableItem!\n" + Tools.GetFullName(transform));
            }
            else
            {
                m_pItem.slot = this;
            }
        }

        public override void UpdateSlot()
        {
            if (m_pItem != null)
            {
                m_pItem.UpdateItemInfo();
            }
        }

        /// <summary>
        /// Shows the held item's info name, or "null" when there is no dragable item or no item.
        /// </summary>
        public override string ToString()
        {
            return "SlotCraft with " + (m_pItem == null || m_pItem.item == null ? "null" : m_pItem.item.info.name);
        }

        /// <summary>
        /// The item is set first because the quantity setter reads it. A null item skips the
        /// quantity, so the previous count stays stored.
        /// </summary>
        public void Set(InventoryItem i, int q)
        {
            item = i;
            if (i != null)
            {
                quantity = q;
            }
        }
    }
}
