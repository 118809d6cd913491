/*
 * Shows the player's bags, carried weight, money and inventory slots, plus details of the item
 * selected in the slot-inventory. Start links the panel to the slot-inventory and routes its
 * ON_SELECT_ITEM signal to ShowInventoryItemInfo, while OnCreateLink subscribes to a linked
 * Player's inventory signals so the slot list redraws when items are removed or updated. Open and
 * UpdateSlotsInfo bind the slot-inventory to Player.instance's inventory.
 */
using UnityEngine;

namespace alrato
{
    public class UIPanelInventory : UILUCHPanel
    {
        #region Inspector fields

        [SerializeField]
        private UILabel m_pBagsCaption;

        [SerializeField]
        private UISlotItem m_pBagSlot1;

        [SerializeField]
        private UISlotItem m_pBagSlot2;

        [SerializeField]
        private UISlotItem m_pBagSlot3;

        [SerializeField]
        private UILabel m_pWeight;

        [SerializeField]
        private UILabel m_pPhoneix;

        [SerializeField]
        private UISlotInventory m_pItemsSlot;

        [SerializeField]
        private UIItemFullInfo m_pSelectedItemInfo;

        #endregion

        #region MonoBehaviour functions

        protected override void Start()
        {
            base.Start();

            // Link to slot-inventory
            if (m_pItemsSlot != null)
            {
                Tools.CreateLink(this, m_pItemsSlot);

                Tools.ConnectSignal(m_pItemsSlot, UISlotInventory.ON_SELECT_ITEM, this, ShowInventoryItemInfo);
            }

            UpdateLang();
        }

        /// <summary>
        /// A null entity is rejected with an error before the base panel opens. The slot-inventory
        /// is then bound to Player.instance's inventory rather than to e's; with no inventory the
        /// panel disables itself.
        /// </summary>
        public override void Open(Entity e)
        {
            if (e == null)
            {
                Log.Error("Entity for UIPanelInventory.Open always must be not null! Error emmiter: " + transform.GetFullName());
                return;
            }

            base.Open(e);

            if (m_pItemsSlot == null)
                return;

            m_pItemsSlot.inventory = Player.instance.inventory;

            if (m_pItemsSlot.inventory == null)
            {
                Disable();

                return;
            }

            // Reuses the selection handler with no optional values, so the item info is set as for
            // an empty selection.
            ShowInventoryItemInfo(this, UISlotInventory.ON_SELECT_ITEM, null);
        }

        #endregion

        #region ILinkable members

        /// <summary>
        /// Only a Player link matters: both inventory remove and update signals go to
        /// OnChangeInventory, which redraws the slot-inventory.
        /// </summary>
        public override void OnCreateLink(ILinkable another)
        {
            Player player = another as Player;

            // Connect to local connector
            if (player != null)
            {
                Tools.ConnectSignal(player, alrato.Entity.ON_REMOVE_INVENTORY_ITEMS, this, OnChangeInventory);
                Tools.ConnectSignal(player, alrato.Entity.ON_UPDATE_INVENTORY_ITEMS, this, OnChangeInventory);
            }
        }

        #endregion

        #region Class functions

        public override void UpdateSlotsInfo()
        {
            Player player = Player.instance;

            if (m_pBagSlot1 != null)
                m_pBagSlot1.inventorySlot = (player == null) ? null : player.bag1Slot;

            if (m_pBagSlot2 != null)
                m_pBagSlot2.inventorySlot = (player == null) ? null : player.bag2Slot;

            if (m_pBagSlot3 != null)
                m_pBagSlot3.inventorySlot = (player == null) ? null : player.bag3Slot;

            // Weights are divided by 1000 and floored, so 12500 of 30000 reads as 12/30 after the
            // translated Kg caption; the text turns red while the player is overloaded.
            if (m_pWeight != null && player != null)
            {
                m_pWeight.text = Tr.T("Kg") + " " + Mathf.FloorToInt(player.carriedWeight / 1000f) + "/" +
                                      Mathf.FloorToInt(player.maxCarriedWeight / 1000f);

                m_pWeight.color = player.isOverload ? new Color(1f, 0f, 0f) : Color.white;
            }

            if (m_pPhoneix != null && player != null)
                m_pPhoneix.text = "Ф " + player.money;

            if (m_pItemsSlot != null)
                m_pItemsSlot.inventory = (player == null) ? null : player.inventory;
        }

        public Value UpdateInventoryList(CoreObject sender, int signalType, params Value[] optional)
        {
            if (m_pItemsSlot != null)
            {
                m_pItemsSlot.UpdateSlot();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores any signal except ON_SELECT_ITEM and returns false for it; otherwise the first
        /// optional value, read as a UIDragableItem, supplies the item shown, and null clears the
        /// info.
        /// </summary>
        public Value ShowInventoryItemInfo(CoreObject sender, int signalType, params Value[] optional)
        {
            if (signalType != UISlotInventory.ON_SELECT_ITEM)
                return false;

            UIDragableItem selectedItem = Tools.GetOptionalAs<UIDragableItem>(0, optional);

            m_pSelectedItemInfo.Set((selectedItem == null) ? null : selectedItem.item);

            return true;
        }

        public override void UpdateLang()
        {
            if (m_pBagsCaption != null)
                m_pBagsCaption.text = Tr.T("Bags");
        }

        /// <summary>
        /// Reports true even when no slot-inventory is assigned.
        /// </summary>
        private Value OnChangeInventory(CoreObject sender, int signalType, params Value[] optional)
        {
            if (m_pItemsSlot != null)
                m_pItemsSlot.UpdateSlot();

            return true;
        }

        #endregion

        #region Properties

        public override PanelSide side { get { return PanelSide.Left; } }

        public override bool oneSidePanel { get { return true; } }

        public override string panelName { get { return "Inventory"; } }

        #endregion
    }
}
