using UnityEngine;

namespace alrato
{
    /// <summary>
    /// This class is for creating LUCH panels like "Crafting", "Manual", "Innovations"
    /// </summary>
    public abstract class UILUCHPanel : UIEntityWindow
    {
        #region Singleton
        /// <summary>
        /// These slots are shared by all panels and hold what is shown on each half. The prev slots
        /// remember the last one-sided panel hidden on each side, so it can be restored when a full
        /// panel gives way.
        /// </summary>
        protected static UILUCHPanel s_leftPanel = null;
        protected static UILUCHPanel s_rightPanel;
        protected static UILUCHPanel s_prevLeftPanel;
        protected static UILUCHPanel s_prevRightPanel;
        #endregion
        #region fields
        [SerializeField] protected UIPanelTab m_pTab;       //Tab that toggles this LUCH panel
        #endregion
        #region public
        //Methods
        public void Init()
        {
            //tab is required for init
            if (m_pTab == null)
            {
                Debug.LogError("Tab is not assigned for \"" + panelName + "\" panel!\n" + Tools.GetFullName(transform));
                return;
            }

            //Assigning direct call to Show.. so UILUCHPanel "Show" hides previous panel from the same size side and Shows this one
            m_pTab.button.onClick.Add(new EventDelegate(Show));
        }
        public override void Open(Entity e)
        {
            base.Open(e);

            Show();
        }
        public override void Close()
        {
            base.Close();

            Hide();
        }

        public void Show()
        {
            tab.SetState(true);
            isVisible = true;
            UpdateSlotsInfo();

            // A full panel in either slot is hidden first. Then the previous one-sided panel of
            // the opposite half is restored, so both halves are filled again.
            if (oneSidePanel)       //go for the test!
            {
                bool doubleChange = false;
                if (s_leftPanel != null && !s_leftPanel.oneSidePanel)
                //if left is shown - hide it and show fully right part 
                {
                    s_leftPanel.Hide();
                    doubleChange = true;
                }
                else if (s_rightPanel != null && !s_rightPanel.oneSidePanel)
                //if right is shown - hide it and show fully left part
                {
                    s_rightPanel.Hide();
                    doubleChange = true;
                }

                if (side == PanelSide.Left)
                {
                    if (s_leftPanel != null && s_leftPanel != this)
                        s_leftPanel.Hide();
                    s_leftPanel = this;
                    if (doubleChange && s_prevRightPanel != null)
                        s_prevRightPanel.Show();
                }
                else
                {
                    if (s_rightPanel != null && s_rightPanel != this)
                        s_rightPanel.Hide();
                    s_rightPanel = this;
                    if (doubleChange && s_prevLeftPanel != null)
                        s_prevLeftPanel.Show();
                }
            }
            else
            {
                // A full panel hides both slots but takes only its own side's slot. Hide has
                // already nulled the other slot.
                if (s_leftPanel != null && s_leftPanel != this)
                    s_leftPanel.Hide();
                if (s_rightPanel != null && s_rightPanel != this)
                    s_rightPanel.Hide();
                if (side == PanelSide.Left)
                    s_leftPanel = this;
                else
                    s_rightPanel = this;
            }
        }

        /// <summary>
        /// Clears this side's slot even if another panel is in it. A one-sided panel is remembered
        /// for later restoring.
        /// </summary>
        public void Hide()
        {
            tab.SetState(false);
            isVisible = false;
            if (side == PanelSide.Left)
            {
                s_leftPanel = null;
                if(oneSidePanel)
                    s_prevLeftPanel = this;
            }
            else
            {
                s_rightPanel = null;
                if (oneSidePanel)
                    s_prevRightPanel = this;
            }
        }

        public void Enable()
        {
            if (!tab.gameObject.activeSelf)
                NGUITools.SetActive(tab.gameObject, true);
        }
        /// <summary>
        /// Does not call Hide, so the static slots keep pointing at this panel.
        /// </summary>
        public void Disable()
        {
            if (tab.gameObject.activeSelf)
                NGUITools.SetActive(tab.gameObject, false);
            if (gameObject.activeSelf)
                NGUITools.SetActive(gameObject, false);
        }

        public abstract PanelSide side { get; }           //Which LUCH part this panel fits to: left, right? Specify in inerited class

        /// <summary>
        /// Specified that this panel fits to the half of the window. Showing such panel will open the left or right half of the same time
        /// </summary>
        public abstract bool oneSidePanel { get; }        //If this panel is filling the whole window or only one half

        /// <summary>
        /// Key used by UILUCH.RegisterPanel; it must be unique among registered panels.
        /// </summary>
        public abstract string panelName { get; }         //Used for registration of full class name for control over syncronious update opportunity usage 
        #endregion

        #region properties
        public static UILUCHPanel leftPanel
        { get {return s_leftPanel;} }
        public static UILUCHPanel rightPanel
        { get {return s_rightPanel;} }
        public UIPanelTab tab
        { get {return m_pTab;} }
        public bool active
        { get {return side == PanelSide.Left ? s_leftPanel == this : s_rightPanel == this;} }
        #endregion
    }
}
