/*
 * Shows an Inventory's items as a scrolling list of instantiated UIDragableItem rows, with a
 * selection overlay and category filter buttons. The filter type and its list of item types are
 * static, so every inventory slot shares them. Enabled slots register in s_activeUIInventorySlots,
 * and a filter change runs UpdateFilter on each registered slot. UpdateFilter hands a copy of the
 * list to Inventory.SetExcludedFilter, sets the button states and rebuilds through UpdateSlot.
 * UpdateSlot clears the selection and old rows, sizes the container, positions the scroll view and
 * stacks one row per item downward. Changing selectedItem moves the overlay and emits
 * ON_SELECT_ITEM.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    public class UISlotInventory : UISlot
    {
        // Slot inventory event codes:
        public const int ON_SELECT_ITEM = 301;

        // Inventory i: Slot are shares items of this inventory
        private Inventory m_pInventory;
        // Item: Instantiated prefab for inventory items
        [SerializeField] private UIWidget m_pPrefabItem;
        // Item selector: Overlay selection
        [SerializeField] private UISprite m_pItemSelector;
        // List item stored and can be scrolled in it 
        private List<UIDragableItem> m_pItemList = new List<UIDragableItem>();
        // Items container: Parent than hold items
        [SerializeField] private UIWidget m_pItemsContainer;

        // Filtering by type
        [SerializeField] private UIButton m_pFilterWeapon;
        [SerializeField] private UIButton m_pFilterArmor;
        [SerializeField] private UIButton m_pFilterSupplies;
        [SerializeField] private UIButton m_pFilterMisc;
        [SerializeField] private UIButton m_pFilterAll;
        enum FilterTypes
        {
            All,
            Weapon,
            Armor,
            Supplies,
            Misc,
        }
        /// <summary>
        /// Indexed by FilterTypes value, so the array's order follows the enum's; slots for buttons
        /// not assigned in the inspector stay null.
        /// </summary>
        private UIButton[] m_pFilterButtons = new UIButton[5];

        /// <summary>
        /// These statics are shared by every UISlotInventory, so a filter chosen in one slot
        /// applies to all of them.
        /// </summary>
        private static FilterTypes s_filterType = FilterTypes.All;
        /// <summary>
        /// An empty list stands for the All filter.
        /// </summary>
        private static List<int> s_filterList = new List<int>();
        /// <summary>
        /// Filled in OnEnable and emptied in OnDisable, so only enabled slots are refreshed on a
        /// filter change.
        /// </summary>
        private static List<UISlotInventory> s_activeUIInventorySlots = new List<UISlotInventory>();


        // Scroll view reference of this slot
        [SerializeField] private UIScrollView m_pScrollView;
        // Selected item of this slot (should only set through selectedItem property of slot)
        private UIDragableItem m_pSelectedItem;
        // True when slots position must be reset to default
        private bool m_pResetListPosition;
        // True when item list can be scrolled
        private bool m_pCanScroll;


        // Selected item of this slot
        public UIDragableItem selectedItem
        {
            get
            {
                return m_pSelectedItem;
            }
            // The sound plays only when an item is selected. The signal is emitted both for a new
            // item and for a cleared selection, with null in the second case.
            set
            {
                if (m_pSelectedItem == value)
                {
                    return;
                }
                m_pSelectedItem = value;

                if (m_pSelectedItem != null)
                {
                    SceneUIManager.PlaySound("item_selected");
                }

                MoveSelector(m_pSelectedItem == null ? null : m_pSelectedItem.gameObject);

                // Signal: item selection changed
                EmitSignal(ON_SELECT_ITEM, new Value[] { m_pSelectedItem });
            }
        }

        private static FilterTypes filterType
        {
            get
            {
                return s_filterType;
            }
            // Choosing the filter that is already active returns early and does not refresh the
            // slots.
            set
            {
                if (s_filterType == value)
                {
                    return;
                }

                s_filterType = value;

                switch (filterType)
                {
                    case FilterTypes.All:
                        s_filterList = new List<int>();
                        break;
                    case FilterTypes.Armor:
                        // For a category filter, the static field refers to the Consts list
                        // itself; UpdateFilter passes a copy of it to the inventory.
                        s_filterList = Consts.ITEM_FILTER_ARMOR_TYPES;
                        break;
                    case FilterTypes.Misc:
                        s_filterList = Consts.ITEM_FILTER_MISC_TYPES;
                        break;
                    case FilterTypes.Supplies:
                        s_filterList = Consts.ITEM_FILTER_SUPPLIES_TYPES;
                        break;
                    case FilterTypes.Weapon:
                        s_filterList = Consts.ITEM_FILTER_WEAPON_TYPES;
                        break;
                    default:
                        s_filterList = new List<int>();
                        break;
                }

                for (int i = 0; i < s_activeUIInventorySlots.Count; i++)
                {
                    s_activeUIInventorySlots[i].UpdateFilter();
                }
            }
        }

        private static List<int> itemsFilter
        {
            get
            {
                return s_filterList;
            }
        }

        // Inventory shown by this slot
        public Inventory inventory
        {
            get
            {
                return m_pInventory;
            }
            // The list position is reset only when the inventory changes, but the slot is rebuilt
            // on every assignment.
            set
            {
                if (m_pInventory != value)
                {
                    m_pInventory = value;
                    m_pResetListPosition = true;
                }
                UpdateSlot();
            }
        }

        public UIScrollView scrollView
        {
            get
            {
                return m_pScrollView;
            }
        }

        // True when item list can be scrolled
        public bool canScroll
        {
            get
            {
                return m_pCanScroll;
            }
        }

        /// <summary>
        /// Missing references are logged, and the slot keeps running with them unset.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (m_pScrollView == null)
            {
                Debug.LogError("Inventory slot's UIScrollView is not set! Inventory list will not work!\n" + Tools.GetFullName(transform));
            }
            if (m_pPrefabItem == null)
            {
                Debug.LogError("Inventory slot's item prefab is not set! Inventory list will not work!\n" + Tools.GetFullName(transform));
            }
            if (m_pItemsContainer == null)
            {
                Debug.LogError("Inventory slot's items container is not set! Inventory list will not work!\n" + Tools.GetFullName(transform));
            }

            // Create and assign node of item selector
            if (m_pItemSelector == null)
            {
                Debug.LogWarning("Inventory item selection overlay sprite is not set for inventory slot:\n" + Tools.GetFullName(transform));
            }
            else
            {
                // The serialized selector is replaced by a copy placed under the items container,
                // which stays hidden until an item is selected.
                var instantiated = Instantiate(m_pItemSelector.gameObject) as GameObject;
                instantiated.transform.parent = m_pItemsContainer.transform;
                instantiated.transform.localScale = Vector3.one;
                m_pItemSelector = instantiated.GetComponent<UISprite>();
                NGUITools.SetActive(instantiated, false);
            }


            if (m_pFilterAll != null)
            {
                m_pFilterAll.onClick.Add(new EventDelegate(FilterByAll));
                // Each button is wired to its filter and stored at its enum index for
                // UpdateFilter.
                m_pFilterButtons[(int)FilterTypes.All] = m_pFilterAll;
            }
            if (m_pFilterArmor != null)
            {
                m_pFilterArmor.onClick.Add(new EventDelegate(FilterByArmor));
                m_pFilterButtons[(int)FilterTypes.Armor] = m_pFilterArmor;
            }
            if (m_pFilterMisc != null)
            {
                m_pFilterMisc.onClick.Add(new EventDelegate(FilterByMisc));
                m_pFilterButtons[(int)FilterTypes.Misc] = m_pFilterMisc;
            }
            if (m_pFilterSupplies != null)
            {
                m_pFilterSupplies.onClick.Add(new EventDelegate(FilterBySupplies));
                m_pFilterButtons[(int)FilterTypes.Supplies] = m_pFilterSupplies;
            }
            if (m_pFilterWeapon != null)
            {
                m_pFilterWeapon.onClick.Add(new EventDelegate(FilterByWeapon));
                m_pFilterButtons[(int)FilterTypes.Weapon] = m_pFilterWeapon;
            }
        }

        /// <summary>
        /// Registers the slot before UpdateFilter, which returns early if no inventory is set yet.
        /// </summary>
        private void OnEnable()
        {
            s_activeUIInventorySlots.Add(this);
            UpdateFilter();
        }

        /// <summary>
        /// Hides the overlay without clearing the selection itself.
        /// </summary>
        private void OnDisable()
        {
            s_activeUIInventorySlots.Remove(this);

            // Disable item selector when disabled
            if (m_pItemSelector != null && m_pItemSelector.gameObject.activeSelf)
            {
                m_pItemSelector.gameObject.SetActive(false);
            }
        }

        public override void UpdateSlot()
        {
            // The old rows are cleared before the null and empty checks, so a null or empty
            // inventory leaves an empty list.
            ClearItemsList();

            if (m_pInventory == null)
            {
                return;
            }
            InventoryList inventoryItems = m_pInventory.items;
            if (inventoryItems.Count == 0)
            {
                return;
            }

            if (m_pScrollView == null) Debug.Log("m_pScrollView is NULL! " + Tools.GetFullName(transform));
            UIPanel panel = m_pScrollView.GetComponent<UIPanel>();
            // With a panel 400 high and rows 50 high, 5 items (250) give a container of 399 with
            // scrolling off. 10 items (500) give a container of 500 and turn scrolling on.
            if (inventoryItems.Count*m_pPrefabItem.height < (int)panel.height)
            {
                m_pItemsContainer.height = (int)panel.height - 1;
            }
            else
            {
                m_pItemsContainer.height = inventoryItems.Count*m_pPrefabItem.height;
                m_pCanScroll = true;

            }
            // A new inventory starts from the top; otherwise the current scroll offset is kept and
            // the scrollbars are updated for the new height.
            if (m_pResetListPosition)
            {
                m_pResetListPosition = false;
                m_pScrollView.ResetPosition();
            }
            else
            {
                m_pScrollView.UpdatePosition();
                m_pScrollView.UpdateScrollbars(true);
            }

            for (int i = 0; i < inventoryItems.Count; i++)
            {
                var instantiated = Instantiate(m_pPrefabItem.gameObject) as GameObject;
                if (!instantiated.activeSelf)
                {
                    NGUITools.SetActive(instantiated, true);
                }
                instantiated.name = "Item_" + i;
                instantiated.transform.parent = m_pItemsContainer.transform;
                instantiated.transform.localScale = Vector3.one;

                var dragableComponent = instantiated.GetComponent<UIDragableItem>();
                dragableComponent.widget.width = m_pItemsContainer.width;
                dragableComponent.Init(this, inventoryItems[i]);
                // Rows are stacked downward by their own height: with height 50, row 0 sits at y 0
                // and row 2 at y -100.
                dragableComponent.transform.localPosition = new Vector3(0, -dragableComponent.widget.height*i, dragableComponent.transform.localPosition.z);

                m_pItemList.Add(dragableComponent);
            }
        }

        public override string ToString()
        {
            return "SlotInventory with " + (selectedItem == null ? "null" : selectedItem.item.info.name);
        }

        public void FilterByWeapon() { filterType = FilterTypes.Weapon; }
        public void FilterByArmor() { filterType = FilterTypes.Armor; }
        public void FilterBySupplies() { filterType = FilterTypes.Supplies; }
        public void FilterByMisc() { filterType = FilterTypes.Misc; }
        public void FilterByAll() { filterType = FilterTypes.All; }

        /// <summary>
        /// Every assigned filter button is activated. The active filter's button is set disabled
        /// and the others enabled, e.g. under Armor only the Armor button is disabled.
        /// </summary>
        public void UpdateFilter()
        {
            if (inventory == null)
            {
                return;
            }
            // A copy is passed so the inventory never holds the static list or a Consts list.
            inventory.SetExcludedFilter(new List<int>(itemsFilter), null);

            int tFilterType = (int)filterType;
            for (int i = 0; i < m_pFilterButtons.Length; i++)
            {
                var b = m_pFilterButtons[i];
                if (b != null)
                {
                    NGUITools.SetActive(b.gameObject, true);
                    UITools.SetButtonState(b, i != tFilterType);
                }
            }

            // The slot is rebuilt so the list reflects the new filter.
            UpdateSlot();
        }

        // Select none, destroy all gui items, clear items list
        private void ClearItemsList()
        {
            // Clearing the selection first hides the overlay and emits the signal while the rows
            // still exist.
            if (selectedItem != null)
            {
                selectedItem = null;
            }
            if (m_pItemList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < m_pItemList.Count; i++)
            {
                // Unity destroys objects only at the end of the frame, so each row is unparented
                // at once to leave the container's children right away.
                m_pItemList[i].transform.parent = null;
                m_pItemList[i].Disable();
                Destroy(m_pItemList[i].gameObject);
            }
            m_pItemList.Clear();
            m_pCanScroll = false;
        }

        /// <summary>
        /// Anchors the overlay to the selected row with the shared offsets, so it follows that row
        /// as the list moves.
        /// </summary>
        private void MoveSelector(GameObject o)
        {
            // Hide selector when null
            if (m_pItemSelector == null)
            {
                return;
            }
            if (o == null)
            {
                if (m_pItemSelector.gameObject.activeSelf)
                {
                    m_pItemSelector.gameObject.SetActive(false);
                }
                return;
            }
            if (m_pItemSelector.gameObject.activeSelf == false)
            {
                m_pItemSelector.gameObject.SetActive(true);
            }
            m_pItemSelector.SetAnchor(o, SceneUIConsts.ITEM_LIST_SELECTOR_OFFSET.left, SceneUIConsts.ITEM_LIST_SELECTOR_OFFSET.bottom, SceneUIConsts.ITEM_LIST_SELECTOR_OFFSET.right, SceneUIConsts.ITEM_LIST_SELECTOR_OFFSET.top);
        }
    }
}
