/*
 * Single-instance popup for choosing how many hours to rest with a float slider and then starting
 * the rest. Awake sets the slider to 0.5 to 12 hours in 24 steps with 6 as the default and wires
 * the Rest and Cancel buttons. Rest passes the slider value to SceneManager.StartResting and
 * closes; every Close, from either button, then calls Player.instance.FinishUse.
 */
using UnityEngine;

namespace alrato
{
    public class PopupRest : UIPopupWindow
    {
        [SerializeField]
        private UILabel m_pLabelCaption;
        [SerializeField]
        private UIFloatSlider m_pSlider;
        [SerializeField]
        private UIButton m_pBtnRest;
        [SerializeField]
        private UILabel m_pLabelRest;
        [SerializeField]
        private UIButton m_pBtnCancel;
        [SerializeField]
        private UILabel m_pLabelCancel;

        private static PopupRest s_instance = null;

        protected override void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
            else
            {
                // A duplicate is not destroyed here: it only logs and goes on wiring its own
                // slider and buttons.
                Debug.LogError("This instance of PopupRest is ecxess and must be destroyed: " + transform.GetFullName() + "\nFirst one here: " + s_instance.transform.GetFullName());
            }

            if (m_pSlider == null)
            {
                Debug.LogError("UIFloatSlider is not set in inspector for PopupRest, script will not work: " + transform.GetFullName());
            }
            else
            {
                m_pSlider.units = "h";
                m_pSlider.precision = 1;
                m_pSlider.steps = 24;
                m_pSlider.min = 0.5f;
                m_pSlider.max = 12;
                m_pSlider.currentValue = 6;
            }

            if (m_pBtnRest == null)
            {
                Debug.LogError("Button \"Rest\" is not set in inspector for PopupRest, popup will work incorrectly: " + transform.GetFullName());
            }
            else
            {
                m_pBtnRest.onClick.Add(new EventDelegate(Rest));
            }

            if (m_pBtnCancel == null)
            {
                Debug.LogError("Button \"Cancel\" is not set in inspector for PopupRest, popup will work incorrectly: " + transform.GetFullName());
            }
            else
            {
                m_pBtnCancel.onClick.Add(new EventDelegate(Close));
            }
            base.Awake();
        }

        public override void Open()
        {
            if (m_pSlider != null)
            {
                // Steps are set back to 24 on each open, so every opening starts from 24 steps.
                m_pSlider.steps = 24;
            }
            base.Open();
        }

        public override void Close()
        {
            // base.Close runs before FinishUse, so the player is released after the window has
            // closed.
            base.Close();
            Player.instance.FinishUse();
        }

        private void Rest()
        {
            // Without a slider the Rest button does nothing, not even close the window.
            if (m_pSlider == null)
            {
                return;
            }
            // The slider's hour value goes into a new RestingData.
            SceneManager.instance.StartResting(new RestingData(m_pSlider.currentValue));
            Close();
        }

        public override void UpdateLang()
        {
            if (m_pLabelCaption != null)
            {
                m_pLabelCaption.text = Tr.T("Rest");
            }

            if (m_pLabelRest != null)
            {
                m_pLabelRest.text = Tr.T("Rest");
            }

            if (m_pLabelCancel != null)
            {
                m_pLabelCancel.text = Tr.T("Cancel");
            }
        }

        public static PopupRest instance { get { return s_instance; } }
        public override bool isImportant { get { return true; } }
        public override bool blockBackgroundActions { get { return true; } }
        public override bool isOpenedOnlyWhilePlayerAlive { get { return true; } }
    }
}
