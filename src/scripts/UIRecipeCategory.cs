/*
 * Shows one foldable crafting category that holds a list of recipe rows. Init stores the category
 * and shows its translated name, and AddRecipe creates and initialises a row from the prefab for
 * each recipe. SortRecipes must then run to order the rows by name and size the list.
 * UpdateRecipes reinitialises every row from its own recipe to refresh it, and destroying the
 * category destroys its rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    public class UIRecipeCategory : MonoBehaviour, IComparable<UIRecipeCategory>
    {
        #region fields
        [SerializeField] private UILabel m_pLabelPlusMinus;         //Label widget displaying a sign indicating tree status "folded/unfolded"
        [SerializeField] private UILabel m_pLabelName;              //Label widget displaying the name of the category
        [SerializeField] private UIWidget m_pRecipeList;            //Grid widget that holds all recipes
        [SerializeField] private UIGrid m_pGrid;                    //Grid control of m_pRecipeList widget
        [SerializeField] private UIRecipe m_pRecipePrefab;          //Prefab for instantiating new recipes

        private CraftingCategory m_pCategory;                       //==>CraftingData.category
        /// <summary>
        /// Kept in insertion order until SortRecipes sorts it.
        /// </summary>
        private List<UIRecipe> m_pRecipes = new List<UIRecipe>();   //Recipes sorted by name
        #endregion
        #region public
        //EventDelegates
        private void Awake()
        {
            if (m_pLabelPlusMinus == null)
                Debug.LogError("Label \"PlusMinus\" not set in inspector!\n" + Tools.GetFullName(transform));
            if (m_pLabelName == null)
                Debug.LogError("Label \"Name\" not set in inspector!\n" + Tools.GetFullName(transform));
            if (m_pRecipeList == null)
                Debug.LogError("\"Recipe List\" widget not set in inspector!\n" + Tools.GetFullName(transform));
            if (m_pGrid == null)
                Debug.LogError("UIGrid component not set in inspector!\n" + Tools.GetFullName(transform));
            if (m_pRecipePrefab == null)
                Debug.LogError("Recipe Prefab not set in inspector!\n" + Tools.GetFullName(transform));
            else if (m_pGrid != null)
                m_pGrid.cellHeight = m_pRecipePrefab.height;
        }

        private void OnDestroy()
        {
            for (int i = 0; i < m_pRecipes.Count; i++)
                Destroy(m_pRecipes[i].gameObject);
        }

        public void OnFold()
        {
            if (m_pRecipeList != null && m_pLabelPlusMinus != null)
                m_pLabelPlusMinus.text = Tools.EqualFloat(m_pRecipeList.transform.localScale.y, 1) ? "-" : "+";
        }

        //Methods
        public int CompareTo(UIRecipeCategory other)
        {
            // A null other, or one without a label, sorts before this category; a category without
            // its own label sorts before the other.
            if (other == null || other.m_pLabelName == null)
                return 1;
            if (m_pLabelName == null)
                return -1;
            return m_pLabelName.text.CompareTo(other.m_pLabelName.text);
        }

        //Init with CraftingCategory and localized Category Name
        public void Init(CraftingCategory c)
        {
            if (c == null)
                return;

            m_pCategory = c;

            if (m_pLabelName != null)
                m_pLabelName.text = Tr.T(m_pCategory.name);
        }

        public void AddRecipe(CraftingRecipe r)
        {
            if (r == null || m_pRecipeList == null || m_pRecipePrefab == null)
                return;

            GameObject go;

            go = NGUITools.AddChild(m_pRecipeList.gameObject, m_pRecipePrefab.gameObject);

            UIRecipe urp = go.GetComponent<UIRecipe>();

            urp.Init(r);
            // Rows are appended in call order, so SortRecipes has to run afterwards to order them
            // and lay them out.
            m_pRecipes.Add(urp);
        }

        public void SortRecipes()
        {
            // Uses UIRecipe.CompareTo, which orders rows by label text.
            m_pRecipes.Sort();

            for(int i=0; i<m_pRecipes.Count; i++)
            {
                // Renaming with the padded index makes the object names follow the sorted order
                // before the grid repositions.
                m_pRecipes[i].name = UITools.AddZeroes(i, 2);
            }

            m_pGrid.Reposition();
            // Example: 4 recipes with a prefab 30 high give a list 120 high.
            m_pRecipeList.height = m_pRecipes.Count * m_pRecipePrefab.height;
        }

        public void UpdateRecipes()
        {
            for (int i = 0; i < m_pRecipes.Count; i++)
                m_pRecipes[i].Init(m_pRecipes[i].craftingData.recipe);
        }
        #endregion

        #region properties
        public CraftingCategory category
        { get { return m_pCategory; } }
        #endregion
    }
}
