/*
 * Serves as the base for HUD slots. It ties each slot to a UIEntityWindow, whose slotsEntity is
 * the owner entity. It also gives exact-type checks for the inventory, inventory-item and craft
 * slot classes. Awake caches the UIRect and logs an error when the collider or the parent window
 * is missing. Each subclass supplies UpdateSlot to rebuild its own content.
 */
using UnityEngine;

namespace alrato
{
    [RequireComponent(typeof(UIRect), typeof(Collider))]
    public abstract class UISlot : CoreObject
    {
        [SerializeField] protected bool m_pCanReceiveItems = true;

        protected UIRect m_pBaseRect;

        [SerializeField] protected UIEntityWindow m_pParentWindow;

        public override int objectType
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// The test compares exact types, so a class derived from UISlotInventory gives false; the
        /// two checks below work the same way.
        /// </summary>
        public bool isInventory
        {
            get
            {
                return GetType() == typeof(UISlotInventory);
            }
        }

        public bool isInventoryItem
        {
            get
            {
                return GetType() == typeof(UISlotItem);
            }
        }

        public bool isCraftItem
        {
            get
            {
                return GetType() == typeof(UISlotCraft);
            }
        }

        public bool canReceiveItem
        {
            get
            {
                return m_pCanReceiveItems;
            }
        }

        public UIEntityWindow parentWindow
        {
            get
            {
                return m_pParentWindow;
            }
            set
            {
                m_pParentWindow = value;
            }
        }

        /// <summary>
        /// Without a parent window, this logs an error and gives null, so callers must handle a
        /// null owner.
        /// </summary>
        public Entity ownerEntity
        {
            get
            {
                if (m_pParentWindow == null)
                {
                    Log.Error("Parent window must be not null!\n" + Tools.GetFullName(transform));
                    return null;
                }
                return m_pParentWindow.slotsEntity;
            }
        }

        protected override void Awake()
        {
            // The base Awake runs before the UIRect lookup and the checks below.
            base.Awake();

            m_pBaseRect = GetComponent<UIRect>();

            if (!collider)
            {
                Log.Error("UISlot must have Collider attached!\n" + Tools.GetFullName(transform));
            }

            if (!m_pParentWindow)
            {
                Log.Error("Parent window must be not null!\n" + Tools.GetFullName(transform));
            }
        }

        public abstract void UpdateSlot();
    }
}
