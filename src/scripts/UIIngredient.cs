/*
 * Displays one crafting ingredient row. The linked CraftingIngredient supplies the name, the
 * quantity needed per product and the player's stock, and the amount property multiplies that need
 * by the number of products to craft. Init links the data and refreshes the labels, and each
 * change of amount refreshes them again. The refresh tints the background by whether the stock
 * covers the need. Rows compare by their displayed name, so a list of them can be sorted
 * alphabetically.
 */
using System;
using UnityEngine;

namespace alrato
{
    public class UIIngredient : MonoBehaviour, IComparable<UIIngredient>
    {

        #region fields
        [SerializeField] private UISprite m_pBackground;                //Every UIIngredient widget will set its color depending on enough ingredients or not
        [SerializeField] private UILabel m_pLblItemName;                //Name of this ingredient
        [SerializeField] private UILabel m_pLblRequired;                //Amount of ingredient required for making
        [SerializeField] private UILabel m_pLblAvailable;               //Amount of ingredient available to player

        //Background color settings from the prefab
        [SerializeField] private Color32 m_pColorEnough = new Color32(167, 214, 148, 255);
        [SerializeField] private Color32 m_pColorNotEnough = new Color32(240, 127, 90, 255);

        //Inner fields
        private CraftingIngredient m_pBaseIngredient;                   //Linked CraftingIngredient
        /// <summary>
        /// Starts at 0, so until amount is set requiredForAmount is 0 and the row counts as enough.
        /// </summary>
        private int m_pAmount;                                          //Amount of products for crafting with this set of ingredients
        #endregion
        #region public
        public int CompareTo(UIIngredient other)
        {
            // A null other, or one without a name label, sorts before this row; a row without its
            // own label sorts before the other.
            if (other == null || other.m_pLblItemName == null)
                return 1;
            if (m_pLblItemName == null)
                return -1;
            return m_pLblItemName.text.CompareTo(other.m_pLblItemName.text);
        }

        public void Init(CraftingIngredient ingredient)
        {
            if (ingredient == null)
                return;

            m_pBaseIngredient = ingredient;
            UpdateVisuals();
        }

        public void UpdateVisuals()
        {
            if (m_pBaseIngredient == null)
                return;

            if (m_pLblItemName != null)
                m_pLblItemName.text = Tr.T(m_pBaseIngredient.itemInfo.name);
            if (m_pLblRequired != null)
                m_pLblRequired.text = requiredForAmount + "/";
            if (m_pLblAvailable != null)
                m_pLblAvailable.text = available.ToString();
            if (m_pBackground != null)
                m_pBackground.color = requiredForAmount > available ? m_pColorNotEnough : m_pColorEnough;
        }
        #endregion

        #region properties
        public int @required
        {get { return m_pBaseIngredient == null ? 0 : m_pBaseIngredient.requiredQuantity; }}
        public int requiredForAmount
        { get { return m_pBaseIngredient == null ? 0 : m_pBaseIngredient.requiredQuantity * m_pAmount; } }

        public int available
        { get { return m_pBaseIngredient == null ? 0 : m_pBaseIngredient.quantity; } }

        public int amount
        {
            get { return m_pAmount; }
            set
            {
                // Returning on an equal value skips relabeling when the amount is set to what it
                // already is.
                if (m_pAmount == value)
                    return;

                m_pAmount = value;
                UpdateVisuals();
            }
        }

        public int possibleAmount
        { get { return m_pBaseIngredient == null ? 0 : m_pBaseIngredient.quantity / m_pBaseIngredient.requiredQuantity; } }

        public bool enough
        { get { return requiredForAmount <= available; } }		
		#endregion
    }
}
