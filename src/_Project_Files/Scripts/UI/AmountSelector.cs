/*
 * Single-instance popup that asks how many of something to use, with a slider from 1 to a given
 * maximum, and then runs a caller's action. Open stores the action and an optional check; OK runs
 * the check and then the action and closes only if both pass, while Cancel just closes. Close
 * drops both callbacks and hides the item icon, so each Open starts clean. The action takes no
 * arguments and can read the chosen count from selectedAmount.
 */
using UnityEngine;

namespace alrato
{
    public class AmountSelector : UIPopupWindow
    {
        /// <summary>
        /// The first instance to wake; later copies destroy their component and leave this set.
        /// </summary>
        private static AmountSelector s_instance = null;

        public delegate bool CallbackBool();

        private EventDelegate.Callback m_pAction;
        /// <summary>
        /// Optional gate run before m_pAction; returning false blocks the action and keeps the
        /// window open.
        /// </summary>
        private CallbackBool m_pCheck;

        [SerializeField]
        private UITexture m_pItemIcon;
        [SerializeField]
        private UIIntSlider m_pSlider;
        [SerializeField]
        private UIButton m_pBtnOk;
        [SerializeField]
        private UIButton m_pBtnCancel;

        [SerializeField]
        private UILabel m_pLabelCaption;
        [SerializeField]
        private UILabel m_pLabelOk;
        [SerializeField]
        private UILabel m_pLabelCancel;

        protected override void Awake()
        {
            // Duplicates remove their component before wiring buttons or calling base.Awake.
            if (s_instance == null)
            {
                s_instance = this;
            }
            else
            {
                Debug.LogError("There must be only one AmountSelector instance in the scene! This copy will be destroyed: " + transform.GetFullName() + "\nThe first instance is on: " + s_instance.transform.GetFullName());
                Destroy(this);
                return;
            }

            if (m_pSlider == null)
            {
                Debug.LogError("AmountSelector will not work correctly! No slider assigned!" + transform.GetFullName());
            }
            else
            {
                // Amounts start at 1; Open sets the upper limit.
                m_pSlider.min = 1;
            }

            if (m_pBtnOk == null)
            {
                Debug.LogError("AmountSelector will not work correctly! \"OK\" button is not assigned!" + transform.GetFullName());
            }
            else
            {
                m_pBtnOk.onClick.Add(new EventDelegate(OkPress));
            }

            if (m_pBtnCancel == null)
            {
                Debug.LogError("AmountSelector will not work correctly! \"Cancel\" button is not assigned!" + transform.GetFullName());
            }
            else
            {
                m_pBtnCancel.onClick.Add(new EventDelegate(Close));
            }

            base.Awake();
        }

        public void Open(int maxAmount, EventDelegate.Callback action, CallbackBool check)
        {
            if (m_pSlider == null)
            {
                Debug.LogError("AmountSelector can't open because UISlider is not assigned!" + transform.GetFullName());
                return;
            }
            // Counts below 1 and a null action are rejected before any state changes.
            if (maxAmount < 1)
            {
                Debug.LogWarning("AmountSelector.Open \"maxAmount\" parameter is less than 1. Function will nor work.");
                return;
            }
            if (action == null)
            {
                Debug.LogWarning("AmountSelector.Open \"action\" parameter is null. Function will nor work.");
                return;
            }
            // A maximum of 1 leaves the slider's limit as it was; that case never shows the
            // window.
            if (maxAmount > 1)
            {
                m_pSlider.max = maxAmount;
            }
            // The slider starts at the full amount.
            m_pSlider.currentValue = maxAmount;
            m_pAction = action;
            m_pCheck = check;

            // With one unit there is nothing to choose: the action runs at once, subject to the
            // check, and Close then clears the callbacks whether or not it ran. Example: Open(1,
            // a, c) with c returning false runs nothing and never opens the window.
            if (maxAmount == 1)
            {
                TryAction();
                Close();
            }
            else
            {
                Open();
            }
        }

        public void Open(InventoryItem item, EventDelegate.Callback action, CallbackBool check = null)
        {
            if (item == null)
            {
                Debug.LogWarning("AmountSelector.Open \"item\" parameter is null. Function will nor work.");
                return;
            }
            if (m_pItemIcon != null)
            {
                // Shows the icon and takes its texture and UV rectangle from the item's atlas
                // info.
                if (!m_pItemIcon.gameObject.activeSelf) NGUITools.SetActive(m_pItemIcon.gameObject, true);
                m_pItemIcon.mainTexture = item.info.atlas;
                m_pItemIcon.uvRect = item.info.atlasCoords;
            }
            // The item's quantity becomes the maximum amount.
            Open(item.quantity, action, check);
        }

        public override void Close()
        {
            // Callbacks are dropped before base.Close so a later OK press finds no action and
            // TryAction returns false.
            m_pAction = null;
            m_pCheck = null;
            if (m_pItemIcon != null)
            {
                m_pItemIcon.mainTexture = null;
                if (m_pItemIcon.gameObject.activeSelf) NGUITools.SetActive(m_pItemIcon.gameObject, false);
            }
            base.Close();
        }

        void OkPress()
        {
            if (TryAction()) Close();
        }

        bool TryAction()
        {
            if (m_pAction == null) return false; //telling there was an error (not such functions)
            if (m_pCheck != null && !m_pCheck()) return false; //check unsuccessful
            m_pAction();
            return true;
        }

        /// <summary>
        /// Sets the caption and button texts through Tr.T; labels not assigned are skipped.
        /// </summary>
        public override void UpdateLang()
        {
            if (m_pLabelCaption != null)
            {
                m_pLabelCaption.text = Tr.T("select amount");
            }

            if (m_pLabelOk != null)
            {
                m_pLabelOk.text = Tr.T("Ok");
            }

            if (m_pLabelCancel != null)
            {
                m_pLabelCancel.text = Tr.T("Cancel");
            }
        }

        public override bool isImportant { get { return true; } }
        public override bool isOpenedOnlyWhilePlayerAlive { get { return true; } }
        public override bool blockBackgroundActions { get { return true; } }
        public static AmountSelector instance { get { return s_instance; } }
        /// <summary>
        /// Falls back to 1 when no slider is assigned, the same count the single-unit path uses.
        /// </summary>
        public int selectedAmount { get { return m_pSlider == null ? 1 : m_pSlider.currentValue; } }
    }
}
