/*
 * Builds the crafting panel: the player's recipes are grouped into category widgets inside a
 * scrolling table, and selecting a recipe fills an ingredients grid, an item info view and an
 * amount selector. UpdateSlotsInfo refreshes or rebuilds the category list and then reruns the
 * selection handler, which the static UIRecipe.SelectionChanged event also drives. The amount
 * selector feeds OnAmountChange, which pushes the chosen amount into each ingredient widget and
 * enables the Create button only when all of them report enough. Max caps the amount at what the
 * ingredients allow, and Create hands the selected recipe and amount to ItemTools.CraftItem.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
    public class UIPanelCrafting : UILUCHPanel
    {
        #region Inspector fields

        [SerializeField]
        private UIScrollView m_pScrollView;

        [SerializeField]
        private UITable m_pUITable;

        [SerializeField]
        private UIRecipeCategory m_pCategoryPrefab;

        [SerializeField]
        private UIIngredient m_pIngredientPrefab;

        [SerializeField]
        private UIWidget m_pRecipeInfo;

        [SerializeField]
        private UIGrid m_pIngredientsGrid;

        [SerializeField]
        private UILRSelector m_pLRSelector;

        [SerializeField]
        private UIButton m_pBtnMax;

        [SerializeField]
        private UIButton m_pBtnCreate;

        [SerializeField]
        private UIItemFullInfo m_pItemInfo;

        #endregion

        #region Class variables

        /// <summary>
        /// Category widgets spawned under the table; searched by category id when recipes are added
        /// and destroyed together on a rebuild.
        /// </summary>
        private List<UIRecipeCategory> m_pCategories = new List<UIRecipeCategory>();

        /// <summary>
        /// Recipe list last taken from the player; only its count is compared to choose between an
        /// in-place refresh and a full rebuild.
        /// </summary>
        private List<CraftingRecipe> m_pRecipeList = new List<CraftingRecipe>();

        /// <summary>
        /// Ingredient widgets for the current selection, destroyed and recreated each time the
        /// selection handler runs.
        /// </summary>
        private List<UIIngredient> m_pIngredientList = new List<UIIngredient>();

        #endregion

        #region MonoBehaviour functions

        protected override void Awake()
        {
            base.Awake();

            if (m_pScrollView == null)
                Debug.LogError("Scroll View is not set in inspector!\n" + transform.GetFullName());

            if (m_pUITable == null)
                Debug.LogError("UITable is not set in inspector!\n" + transform.GetFullName());

            if (m_pCategoryPrefab == null)
                Debug.LogError("Category Prefab is not set in inspector!\n" + transform.GetFullName());

            // The event is static, so this handler stays registered beyond this object's lifetime
            // unless OnDestroy removes it.
            UIRecipe.SelectionChanged += OnRecipeSelection;

            if (m_pRecipeInfo == null)
                Debug.LogError("\"Recipe Info\" block-widget is not set in inspector!\n" + transform.GetFullName());

            if (m_pIngredientsGrid == null)
                Debug.LogError("Ingredients Grid is not set in inspector!\n" + transform.GetFullName());

            // The selector and both buttons are hooked up only when assigned; a missing one is
            // logged and its action stays unavailable.
            if (m_pLRSelector == null)
                Debug.LogError("L-R Amount Selector is not set in inspector!\n" + transform.GetFullName());

            else
                m_pLRSelector.OnChange += OnAmountChange;

            if (m_pBtnMax == null)
                Debug.LogError("\"Max\" button is not set in inspector!\n" + transform.GetFullName());

            else
                m_pBtnMax.onClick.Add(new EventDelegate(SetMax));

            if (m_pBtnCreate == null)
                Debug.LogError("\"Create\" button is not set in inspector!\n" + transform.GetFullName());

            else
                m_pBtnCreate.onClick.Add(new EventDelegate(Create));
        }

        /// <summary>
        /// Detaches from the static selection event so a destroyed panel is no longer called.
        /// </summary>
        private void OnDestroy()
        {
            UIRecipe.SelectionChanged -= OnRecipeSelection;
        }

        #endregion

        #region Class functions

        /// <summary>
        /// Only counts are compared: if the player has as many recipes as were stored, each
        /// existing category refreshes its recipes in place; otherwise the stored list is replaced
        /// and every category widget is rebuilt. Either way the selection view is redrawn
        /// afterwards.
        /// </summary>
        public override void UpdateSlotsInfo()
        {
            List<CraftingRecipe> recipes = Player.instance.GetCraftingRecipes();

            if (m_pRecipeList.Count == recipes.Count)
            {
                for (int i = 0; i < m_pCategories.Count; ++i)
                    m_pCategories[i].UpdateRecipes();
            }
            else
            {
                m_pRecipeList = recipes;

                RebuildRecipeList();
            }

            OnRecipeSelection();
        }

        /// <summary>
        /// The order matters: old widgets are destroyed, recipes regrouped into new categories,
        /// categories sorted, then named and their recipes sorted, and only then is the table laid
        /// out and the scroll view reset to its start.
        /// </summary>
        private void RebuildRecipeList()
        {
            for (int i = 0; i < m_pCategories.Count; ++i)
                Destroy(m_pCategories[i].gameObject);

            m_pCategories.Clear();

            for (int i = 0; i < m_pRecipeList.Count; ++i)
                AddRecipe(m_pRecipeList[i]);

            // List.Sort uses the categories' own comparison; each category's sorted index then
            // becomes its name, so the name order matches this order.
            m_pCategories.Sort();

            for (int i = 0; i < m_pCategories.Count; ++i)
            {
                m_pCategories[i].name = UITools.AddZeroes(i, 2);

                m_pCategories[i].SortRecipes();
            }

            m_pUITable.Reposition();
            m_pScrollView.ResetPosition();
        }

        /// <summary>
        /// Finds the category widget with the recipe's category id by linear search, creating and
        /// registering one when none exists; recipes with category ids 2, 5 and 2 yield two
        /// categories, the first and third recipe sharing one.
        /// </summary>
        private void AddRecipe(CraftingRecipe recipe)
        {
            UIRecipeCategory recipeCategory = null;

            for (int i = 0; i < m_pCategories.Count; ++i)
                if (recipe.categoryId == m_pCategories[i].category.id)
                {
                    recipeCategory = m_pCategories[i];

                    break;
                }

            if (recipeCategory == null)
            {
                GameObject obj = NGUITools.AddChild(m_pUITable.gameObject, m_pCategoryPrefab.gameObject);

                recipeCategory = obj.GetComponent<UIRecipeCategory>();
                recipeCategory.Init(InfoManager.GetCraftingCategory(recipe.categoryId));

                m_pCategories.Add(recipeCategory);
            }

            recipeCategory.AddRecipe(recipe);
        }

        /// <summary>
        /// Redraws the details for UIRecipe.selected; without the grid, the ingredient prefab or
        /// the selector it returns at once, since the ingredient widgets cannot be built without
        /// them.
        /// </summary>
        private void OnRecipeSelection()
        {
            if (m_pIngredientsGrid == null || m_pIngredientPrefab == null || m_pLRSelector == null)
                return;

            // Remove all ingredients from ing. grid
            for (int i = 0; i < m_pIngredientList.Count; ++i)
            {
                // Object.Destroy only takes effect at the end of the frame, so each widget is
                // first moved out of the grid; otherwise the Reposition at the end of this method
                // would still lay it out.
                m_pIngredientList[i].transform.parent = m_pIngredientList[i].transform.parent.parent;

                Destroy(m_pIngredientList[i].gameObject);
            }

            m_pIngredientList.Clear();

            UIRecipe selected = UIRecipe.selected;

            if (m_pItemInfo != null)
                m_pItemInfo.Set((selected == null) ? null : selected.craftingData.recipe);

            if (m_pRecipeInfo != null)
            {
                // With no selection the details block is hidden and nothing else is built, leaving
                // the ingredients grid empty.
                if (selected == null)
                {
                    if (m_pRecipeInfo.gameObject.activeSelf)
                        NGUITools.SetActive(m_pRecipeInfo.gameObject, false);

                    return;
                }

                if (!m_pRecipeInfo.gameObject.activeSelf)
                    NGUITools.SetActive(m_pRecipeInfo.gameObject, true);
            }

            // Each new selection starts at an amount of one; the selector is locked when the
            // recipe is not craftable, and the Create button follows the same flag.
            m_pLRSelector.current = 1;

            if (selected.craftingData.isCraftable)
                m_pLRSelector.Enable();
            else
                m_pLRSelector.Disable();

            SetEnoughState(selected.craftingData.isCraftable);

            for (int i = 0; i < selected.craftingData.ingredients.Count; ++i)
            {
                GameObject obj = NGUITools.AddChild(m_pIngredientsGrid.gameObject, m_pIngredientPrefab.gameObject);

                UIIngredient ingredient = obj.GetComponent<UIIngredient>();

                if (ingredient == null)
                    continue;

                // The amount is set before Init, so each new ingredient widget starts out sized
                // for the selector's current value of one.
                ingredient.amount = m_pLRSelector.current;
                ingredient.Init(selected.craftingData.ingredients[i]);

                m_pIngredientList.Add(ingredient);
            }

            // Sorted with the ingredients' own comparison, then named by index so the grid's child
            // names follow this order.
            m_pIngredientList.Sort();

            for (int i = 0; i < m_pIngredientList.Count; ++i)
                m_pIngredientList[i].name = UITools.AddZeroes(i, 2);

            m_pIngredientsGrid.Reposition();
        }

        /// <summary>
        /// Pushes the selector's amount into each ingredient and ANDs their enough flags: at amount
        /// 3, with one ingredient having enough and another not, the result is false and Create is
        /// disabled. An empty ingredient list leaves the flag true.
        /// </summary>
        private void OnAmountChange()
        {
            if (m_pLRSelector == null || UIRecipe.selected == null)
                return;

            // Update ingredients conditions
            bool enough = true;

            for (int i = 0; i < m_pIngredientList.Count; ++i)
            {
                m_pIngredientList[i].amount = m_pLRSelector.current;

                enough &= m_pIngredientList[i].enough;
            }

            // Update create button condition
            SetEnoughState(enough);
        }

        /// <summary>
        /// Touches the button only when its enabled state actually changes.
        /// </summary>
        private void SetEnoughState(bool enough)
        {
            if (m_pBtnCreate != null && m_pBtnCreate.isEnabled != enough)
                UITools.SetButtonState(m_pBtnCreate, enough);
        }

        /// <summary>
        /// Lowers the selector's own maximum to the smallest possibleAmount among the ingredients:
        /// with a maximum of 10 and ingredients allowing 4 and 7, the amount becomes 4. Nothing
        /// happens without ingredients, and an uncraftable recipe shows a message instead.
        /// </summary>
        private void SetMax()
        {
            if (m_pLRSelector == null || m_pIngredientList.Count == 0)
                return;

            // Check recipe blueprint
            if (UIRecipe.selected != null && !UIRecipe.selected.craftingData.isCraftable)
            {
                SceneUIManager.ShowMessage("Not enough resources");

                return;
            }

            // Find max
            int max = m_pLRSelector.max;

            for (int i = 0; i < m_pIngredientList.Count; ++i)
                if (m_pIngredientList[i].possibleAmount < max)
                    max = m_pIngredientList[i].possibleAmount;

            // Set result
            m_pLRSelector.current = max;
        }

        /// <summary>
        /// Crafts the selector's current amount of the selected recipe from the player's inventory;
        /// on success every slot view is refreshed through SceneUIManager so the inventory changes
        /// show, otherwise a failure message appears.
        /// </summary>
        private void Create()
        {
            if (Player.instance == null || UIRecipe.selected == null || m_pLRSelector == null)
                return;

            List<InventoryItem> items;

            bool result = ItemTools.CraftItem(Player.instance.inventory, UIRecipe.selected.craftingData, m_pLRSelector.current, out items);

            if (result)
            {
                SceneUIManager.ShowMessage("Items crafted!");
                SceneUIManager.instance.UpdateAllSlots();
            }
            else
                SceneUIManager.ShowMessage("Items craft failed!");
        }

        public void UpdateLang()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// These overrides place the panel on the right as a one-sided panel named Crafting.
        /// </summary>
        public override PanelSide side { get { return PanelSide.Right; } }

        public override bool oneSidePanel { get { return true; } }

        public override string panelName { get { return "Crafting"; } }

        #endregion
    }
}
