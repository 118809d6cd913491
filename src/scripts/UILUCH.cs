/*
 * Controls the LUCH window as a single instance. Init claims the static instance, wires the on/off
 * button to the scene manager's close call, registers the inspector panels by name and hides the
 * window. Open shows the window for the scene's player and opens every registered panel, opening
 * the two requested ones last. Close resets shared UI, then either starts a timed closing
 * coroutine or closes at once; CloseImmediately closes all panels, hides the window and raises
 * OnClose. The m_pClosingRightNow flag lets a reopen during the delay cancel the pending close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    /// <summary>
    /// Control class for LUCH - craft/crafting pads interface
    /// </summary>
    public class UILUCH : MonoBehaviour
    {
        #region Singleton
        private static UILUCH s_instance = null;
        #endregion
        #region fields
        [SerializeField] private UISprite m_pBtnOnOff;                      //UiSprite acting as button for on/off LUCH
        [SerializeField] private UILUCHPanel[] m_pInitPanels;               //Panels attached via inspector to UILUCH that will inited in Init method
        private bool m_pInited;                                             //Init block flag
        /// <summary>
        /// True while CloseLuchTimeout is waiting; Open clears it, and CloseLuchTimeout checks it
        /// again before closing.
        /// </summary>
        private bool m_pClosingRightNow;
        private bool m_pOpened;
        #endregion
        #region private
        //Event delegates
        private void Awake()
        {
            // Init is public and guarded by m_pInited, so if it was already called this does
            // nothing.
            if (!m_pInited)
                Init();
        }

        private void OnDestroy()
        {
            if (s_instance == this)
                s_instance = null;
        }
        #endregion
        #region public
        //Methods
        public void Init()
        {
            if (m_pInited)
                return;

            if (s_instance == null)
                s_instance = this;
            else
            {
                Debug.LogError("There must be only one UILUCH!!! This copy on gameObject:\n" + Tools.GetFullName(transform) + "\nwill be destroyed!");
                // Only this component is removed, not its GameObject, and m_pInited stays false
                // for it.
                Destroy(this);
                return;
            }

            m_pInited = true;

            //Assigning sprite click to SceneUIManager CloseLUCH method
            if (m_pBtnOnOff == null)
                Debug.LogError("On/Off button gameObject is not set in inspector!\n" + Tools.GetFullName(transform));
            else
            {
                UIButton btn = m_pBtnOnOff.GetComponent<UIButton>();

                if (btn == null)
                    Debug.LogError("LUCH On/Off UIButton component is absent!");
                else
                {
                    // Clearing first drops any callbacks already on the button, so a click only
                    // triggers the close.
                    btn.onClick.Clear();
                    btn.onClick.Add(new EventDelegate(SceneUIManager.instance.CloseLuch));
                }
            }

            m_pPanels.Clear();
            for (int i = 0; i < m_pInitPanels.Length; i++)
                RegisterPanel(m_pInitPanels[i]);

            if (gameObject.activeSelf) //disabling childs if opened in edit mode for better observation
                NGUITools.SetActive(gameObject, false);
        }

        public bool RegisterPanel(UILUCHPanel panel)
        {
            if (panel == null)
                return false;

            // Panel Init runs before the duplicate check, whether or not registration then
            // succeeds.
            panel.Init();

            if (m_pPanels.ContainsKey(panel.panelName))
            {
                Debug.LogError("UILUCHPanel \"" + panel.panelName + "\" already registered! Maybe several tabs reference to the same panel, or several panels has the same assigned component inherited from UILUCHPanel class.\nRegistered panel's tab: " + Tools.GetFullName(m_pPanels[panel.panelName].tab.transform) + "\nError emmiter tab: " + Tools.GetFullName(panel.tab.transform) + "\n");
                return false;
            }

            m_pPanels.Add(panel.panelName, panel);
            return true;
        }

        //Main open method. Opens LUCH for player. Getting player, everything is initialized in this function
        public bool Open(string left, string right)
        {
            // Returns false without a player or when both names are empty; && binds tighter than
            // ||, so a single empty name is allowed.
            if (SceneUIManager.instance.player == null || string.IsNullOrEmpty(left) && string.IsNullOrEmpty(right))
                return false;

            Player player = SceneUIManager.instance.player;

            m_pBtnOnOff.spriteName = "BtnOn";

            if (m_pClosingRightNow)
            {
                // Stopping by name works because Close started this coroutine by its string name.
                StopCoroutine("CloseLuchTimeout");
                m_pClosingRightNow = false;
            }

            if (!gameObject.activeSelf)
                NGUITools.SetActive(gameObject, true);

            //Panels are assigned via inspector from another place, so initialization of all of them must be done here
            foreach (UILUCHPanel panel in m_pPanels.Values)
            {
                // The requested panels are skipped here and opened after the rest, so their Show
                // runs last and hides whatever they conflict with.
                if (panel.panelName == left || panel.panelName == right)
                    continue;

                panel.Open(player);
            }

            UILUCHPanel lp = null, rp = null;

            if (!string.IsNullOrEmpty(left) && !m_pPanels.TryGetValue(left, out lp))
                Log.Error("Requested left LUCH panel \"" + left + "\" is not registered in UILUCH!");
            if (!string.IsNullOrEmpty(right) && !m_pPanels.TryGetValue(right, out rp))
                Log.Error("Requested right LUCH panel \"" + right + "\" is not registered in UILUCH!");

            if (lp != null)
                lp.Open(player);
            // The right panel opens only when there is no left panel or the left one is one-sided;
            // otherwise its Show would hide the full-width left panel.
            if (rp != null)
                if (lp == null || lp.oneSidePanel)
                    rp.Open(player);

            SceneUIManager.PlaySound("luch_on_off");
            m_pOpened = true;

            return true;
        }

        public void Close()
        {
            //global closer
            if (AmountSelector.instance != null && AmountSelector.instance.isOpened)
                AmountSelector.instance.Close();

            UIPopupWindow.CloseNotImportantPopups();

            m_pBtnOnOff.spriteName = "BtnOff";

            Player.instance.FinishUse();

            Resources.UnloadUnusedAssets();

            if (enabled)
                StartCoroutine("CloseLuchTimeout");
            else
                CloseImmediately();
        }

        public void CloseImmediately()
        {
            foreach (UILUCHPanel panel in m_pPanels.Values)
                panel.Close();

            NGUITools.SetActive(gameObject, false);
            m_pClosingRightNow = false;
            m_pOpened = false;
            if (OnClose != null)
                OnClose();
        }

        private IEnumerator CloseLuchTimeout()
        {
            // A second Close during the delay exits here and leaves the first wait in charge.
            if (m_pClosingRightNow)
                yield break;

            m_pClosingRightNow = true;

            SceneUIManager.PlaySound("luch_on_off");

            yield return StartCoroutine(Tools.WaitForRealSeconds(SceneUIConsts.LUCH_CLOSING_TIME)); //Time will wait beside the pause - i.e. will return even if there is pause in the game

            // Checked again after the wait because Open may have cleared the flag to cancel this
            // close.
            if (m_pClosingRightNow)
                CloseImmediately();
        }
        #endregion

        #region public
        public event EventDelegate.Callback OnClose;
        #endregion

        #region properties
        public static UILUCH instance
        { get { return s_instance; } }

        private Dictionary<string, UILUCHPanel> m_pPanels = new Dictionary<string, UILUCHPanel>();
        /// <summary>
        /// Builds a new list on every read, so callers can change it without touching the registry.
        /// </summary>
        public List<UILUCHPanel> registeredPanels
        {
            get
            {
                UILUCHPanel[] panels = new UILUCHPanel[m_pPanels.Count];
                m_pPanels.Values.CopyTo(panels, 0);
                return new List<UILUCHPanel>(panels);
            }
        }

        public bool isOpened
        { get { return m_pOpened; } }
        #endregion
    }
}
