using System;
using UnityEngine;

namespace alrato
{
    /// <summary>
    /// This class represents one recipe item in the player crafting inventory. Its purpose is to hold a reference to a recipe that can be viewed and selected.
    /// </summary>
    public class UIRecipe : MonoBehaviour, IComparable<UIRecipe>
    {
        #region fields
        [SerializeField] private UILabel m_pLabelName;                  //Label widget with the name of the recipe
        [SerializeField] private UISprite m_pBackground;                //Background widget
        [SerializeField] [Range(0f, 1f)] public float m_pOpacityBgNormal;//Opacity of background for crafting-ready recipes

        //Colors for recipe names
        [SerializeField] public Color m_pColorNormal = Color.white;                                                 //Normal text color
        [SerializeField] public Color m_pColorSelected = new Color32(164, 255, 0, 255);                             //For selected recipe
        [SerializeField] [Range(0f, 1f)] public float m_pOpacityBgInactive = 0.15f;                                 //Opacity of background for unavailable recipes no selection expected

        //Inner fields
        private static UIRecipe s_selected = null;                                                                  //Current selected recipe
        private CraftingData m_pCraftingData;                                                                       //Assigned CraftingRecipe to this UIRecipe, with match to Player instance (!)
        #endregion
        #region public
        //Event functions
        private void OnClick()
        {
            selected = this;
        }

        private void OnDestroy()
        {
            // Only the reference is cleared. No color reset or SelectionChanged event happens
            // here.
            if (s_selected == this)
                s_selected = null;
        }

        //Methods
        public int CompareTo(UIRecipe other)
        {
            // Orders by displayed name. Recipes with no name label sort first, and a null recipe
            // sorts before any.
            if (other == null || other.m_pLabelName == null)
                return 1;
            if (m_pLabelName == null)
                return -1;
            return m_pLabelName.text.CompareTo(other.m_pLabelName.text);
        }

        //Sets pCrafting reference and loads visuals
        public void Init(CraftingRecipe recipe)
        {
            if (recipe == null)
                return;

            // Player.instance is required. On failure the label and background keep their previous
            // state.
            if (!Player.instance.GetCraftingData(recipe, out m_pCraftingData))
            {
                Debug.LogError("Can't get CraftingData for \"" + recipe.name + "\" recipe");
                return;
            }

            // The label and background must be assigned in the inspector; they are not
            // null-checked here.
            m_pLabelName.text = Tr.T(m_pCraftingData.recipe.name);
            m_pBackground.alpha = m_pCraftingData.isCraftable ? m_pOpacityBgNormal : m_pOpacityBgInactive;
        }

        private static void OnSelectionChange()
        {
            if (SelectionChanged != null)
                SelectionChanged();
        }

        public override string ToString()
        {
            return "UIRecipe: " + (craftingData == null ? "witout CraftingRecipe" : craftingData.recipe.name);
        }
        #endregion

        #region properties
        public static UIRecipe selected
        {
            get { return s_selected; }
            private set
            {
                if (s_selected == value)
                    return;

                if (s_selected != null)
                    s_selected.m_pLabelName.color = s_selected.m_pColorNormal;

                s_selected = value;
                if (s_selected != null)
                    s_selected.m_pLabelName.color = s_selected.m_pColorSelected;

                OnSelectionChange();
            }
        }

        public CraftingData craftingData
        { get { return m_pCraftingData; } }

        public int height
        { get { return m_pBackground == null ? 0 : m_pBackground.height; } }
        #endregion

        /// <summary>
        /// This is static, so subscribers must unsubscribe themselves.
        /// </summary>
        public static event EventDelegate.Callback SelectionChanged;
    }
}
