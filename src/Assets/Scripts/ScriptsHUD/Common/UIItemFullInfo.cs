/*
 * Fills an item details panel from either an inventory item or a crafting recipe, whichever was
 * last passed to Set. Each Set overload clears the other source and then assigns itemInfo, whose
 * setter redraws the panel through UpdateInfo. UpdateInfo destroys the previous stat labels and
 * spawns new ones from the label prefab into a left and a right grid through AddStat. It also
 * shows or hides the name, description and quantity labels, depending on whether there is an info.
 * Start draws the panel once when no inventory item was set earlier, and UpdateLang sets only the
 * two caption texts.
 */
using UnityEngine;

namespace alrato
{
    public class UIItemFullInfo : MonoBehaviour
    {
        /// <summary>
        /// Only Set assigns these two fields, and each overload nulls the other field, so at most
        /// one of them is non-null after a Set call.
        /// </summary>
        private InventoryItem m_pItem;
        private CraftingRecipe m_pRecipe;

        /// <summary>
        /// The info being displayed: the item's info, the recipe's item, or null.
        /// </summary>
        private ItemInfo m_pInfo;

        [SerializeField] private UILabel m_pItemName;
        [SerializeField] private UITexture m_pItemIcon;
        [SerializeField] private UILabel m_pStatsCaption;
        [SerializeField] private UIGrid m_pStatsLeft;
        [SerializeField] private UIGrid m_pStatsRight;
        [SerializeField] private UILabel m_PrefabLabelStats;
        [SerializeField] private UILabel m_pDescriptionCaption;
        [SerializeField] private UILabel m_pDescriptionValue;
        [SerializeField] private UILabel m_pLabelQuantity;

        /// <summary>
        /// Only the Set methods assign this property, and every assignment redraws the panel, even
        /// when the value is unchanged.
        /// </summary>
        public ItemInfo itemInfo
        {
            get
            {
                return m_pInfo;
            }
            private set
            {
                m_pInfo = value;
                UpdateInfo();
            }
        }

        /// <summary>
        /// Prefers the inventory item's count, then the recipe's count, and gives 0 when neither is
        /// set.
        /// </summary>
        public int quantity
        {
            get
            {
                return  m_pItem != null
                     ? m_pItem.quantity
                     : m_pRecipe != null
                         ? m_pRecipe.quantity
                         : 0;
            }
        }

        /// <summary>
        /// When Set(InventoryItem) ran before Start, its itemInfo assignment already drew the
        /// panel, so the redraw is skipped; with no source at all, this call hides the labels.
        /// </summary>
        private void Start()
        {
            if (m_pItem == null)
            {
                UpdateInfo();
            }
        }

        public void Set(InventoryItem item)
        {
            // Passing the same item again does nothing, so a later quantity or resource change on
            // that item shows only after a direct UpdateInfo call.
            if (m_pItem == item)
            {
                return;
            }
            // Both fields must be set before itemInfo is assigned, because its setter redraws at
            // once and UpdateInfo reads m_pItem and quantity.
            m_pRecipe = null;
            m_pItem = item;
            itemInfo = m_pItem == null ? null : m_pItem.info;
        }

        public void Set(CraftingRecipe recipe)
        {
            if (m_pRecipe == recipe)
            {
                return;
            }
            // As in the other overload, the sources are set before itemInfo so that the immediate
            // redraw sees the recipe and not a stale item.
            m_pItem = null;
            m_pRecipe = recipe;
            itemInfo = m_pRecipe == null ? null : m_pRecipe.item;
        }

        public void UpdateInfo()
        {
            // Runs before the null check, so the stat grids are emptied even when the new info is
            // null.
            ClearStats();
            if (itemInfo != null)
            {
                // Name
                if (m_pItemName != null)
                {
                    if (!m_pItemName.gameObject.activeSelf)
                    {
                        NGUITools.SetActive(m_pItemName.gameObject, true);
                    }
                    m_pItemName.text = itemInfo.name;
                }

                // Stats
                if (m_PrefabLabelStats != null)
                {
                    // The weight is divided by 1000 for the Kg label, so a weight of 2500 shows as
                    // "2.5".
                    AddStat(true, Tr.T("Weight") + "(" + Tr.T("Kg") + "): " + itemInfo.weight/1000f);
                    // Separately stored items show a resource line: an inventory item gives
                    // current/max, e.g. "30/100", while a recipe gives only the info's resource
                    // value.
                    if (itemInfo.storedSeparately)
                    {
                        if (m_pItem != null)
                        {
                            AddStat(false, Tr.T("Resource") + ": " + m_pItem.resource + "/" + m_pItem.maxResource);
                        }
                        else
                        {
                            AddStat(false, Tr.T("Resource") + ": " + itemInfo.resource);
                        }
                    }

                    // Weapons add five stats to the left grid, and the four ammo stats go to the
                    // right only when weaponClass is 0.
                    if (itemInfo is WeaponItemInfo)
                    {
                        WeaponItemInfo item = (itemInfo as WeaponItemInfo);

                        AddStat(true, Tr.T("Atk. rate") + ": " + item.attackRate);
                        AddStat(true, Tr.T("Accuracy") + ": " + item.accuracy);
                        // With multiBullets set, a damage of 12 and a count of 6 show as "12 x6".
                        AddStat(true, Tr.T("Damage") + ": " + item.damage + (item.multiBullets ? " x" + item.multiBulletsCount : string.Empty));
                        AddStat(true, Tr.T("Range") + ": " + item.range);
                        AddStat(true, Tr.T("Noise distance") + ": " + item.noiseDistance);

                        if (item.weaponClass == 0)
                        {
                            AddStat(false, Tr.T("Ammo type") + ": " + item.ammoInfo.name);
                            AddStat(false, Tr.T("Ammo capacity") + ": " + item.ammoCapacity);
                            AddStat(false, Tr.T("Reload time") + ": " + item.reloadTime);
                            AddStat(false, Tr.T("Bullet speed") + ": " + item.bulletSpeed);
                        }
                    }
                    else if (itemInfo is ArmorItemInfo)
                    {
                        ArmorItemInfo item = (itemInfo as ArmorItemInfo);

                        AddStat(true, Tr.T("Defence") + ": " + item.defence);
                        AddStat(false, Tr.T("Temp. bonus") + ": " + item.temperatureBonus);
                    }

                    // Repositioning after all AddStat calls lays out the labels that were just
                    // added.
                    if (m_pStatsLeft != null)
                    {
                        m_pStatsLeft.Reposition();
                    }
                    if (m_pStatsRight != null)
                    {
                        m_pStatsRight.Reposition();
                    }
                }

                // Description
                if (m_pDescriptionValue != null)
                {
                    if (!m_pDescriptionValue.gameObject.activeSelf)
                    {
                        NGUITools.SetActive(m_pDescriptionValue.gameObject, true);
                    }
                    m_pDescriptionValue.text = itemInfo.description;
                }

                // The count is shown only for items that are not stored separately; separately
                // stored items show their resource in the stats instead.
                if (m_pLabelQuantity != null)
                {
                    if (itemInfo.storedSeparately == false)
                    {
                        if (!m_pLabelQuantity.gameObject.activeSelf)
                        {
                            NGUITools.SetActive(m_pLabelQuantity.gameObject, true);
                        }
                        m_pLabelQuantity.text = quantity.ToString();
                    }
                    else
                    {
                        if (m_pLabelQuantity.gameObject.activeSelf)
                        {
                            NGUITools.SetActive(m_pLabelQuantity.gameObject, false);
                        }
                    }
                }
            }
            else
            {
                // With no info, the name, description and quantity labels are hidden; the stat
                // grids were already emptied by ClearStats.
                if (m_pItemName != null && m_pItemName.gameObject.activeSelf)
                {
                    NGUITools.SetActive(m_pItemName.gameObject, false);
                }
                if (m_pDescriptionValue != null && m_pDescriptionValue.gameObject.activeSelf)
                {
                    NGUITools.SetActive(m_pDescriptionValue.gameObject, false);
                }
                if (m_pLabelQuantity != null && m_pLabelQuantity.gameObject.activeSelf)
                {
                    NGUITools.SetActive(m_pLabelQuantity.gameObject, false);
                }
            }

            // Runs in both branches, so the icon is updated even when itemInfo is null.
            UITools.SetItemTexture(m_pItemIcon, itemInfo);
        }

        /// <summary>
        /// Stat labels are translated through Tr.T when they are built, so they follow a language
        /// change only after UpdateInfo runs again.
        /// </summary>
        public void UpdateLang()
        {
            if (m_pStatsCaption != null)
            {
                m_pStatsCaption.text = Tr.T("Stats");
            }
            if (m_pDescriptionCaption != null)
            {
                m_pDescriptionCaption.text = Tr.T("Description");
            }
        }

        /// <summary>
        /// Tries the preferred grid first and spills into the other one once the preferred grid
        /// holds 7 children; a stat is dropped when both are full. For example, an eighth left stat
        /// would go to the right grid.
        /// </summary>
        private void AddStat(bool left, string val)
        {
            // Nothing is added unless both grids and the label prefab are assigned.
            if (m_pStatsLeft == null || m_pStatsRight == null || m_PrefabLabelStats == null)
            {
                return;
            }
            Transform parent = left ? m_pStatsLeft.transform : m_pStatsRight.transform;
            if (parent.childCount >= 7)
            {
                parent = left ? m_pStatsRight.transform : m_pStatsLeft.transform;
            }
            if (parent.childCount >= 7)
            {
                return;
            }

            GameObject statLabel = NGUITools.AddChild(parent.gameObject, m_PrefabLabelStats.gameObject);
            // Names the label by the parent's child count after adding, e.g. "1" for the first
            // label in an empty grid.
            statLabel.name = parent.childCount.ToString();
            UILabel stat = statLabel.GetComponent<UILabel>();
            if (stat != null)
            {
                stat.text = val;
            }
        }

        private void ClearStats()
        {
            if (m_pStatsLeft != null)
            {
                UITools.DestroyAllChilds(m_pStatsLeft.transform);
            }
            if (m_pStatsRight != null)
            {
                UITools.DestroyAllChilds(m_pStatsRight.transform);
            }
        }
    }
}
