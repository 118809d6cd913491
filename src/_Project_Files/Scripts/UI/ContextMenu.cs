/*
 * Single-instance popup menu that builds one button per action of a UIContext from a prefab,
 * stacks them vertically, and places itself at the screen center or at the mouse. OpenMenu clears
 * earlier buttons, creates the new ones, opens the window and then sizes and places the
 * background. ClearMenu is hooked to the window's CloseCallback, so closing destroys the buttons
 * and drops the context. In the PopupWindow UI state the background and every button state color
 * get reduced opacity.
 */
using UnityEngine;

namespace alrato
{
    public class ContextMenu : UIPopupWindow
    {
        [SerializeField]
        private GameObject m_pButtonPrefab;
        [SerializeField]
        private UISprite m_pBackground;
        [SerializeField]
        private UILabel m_pLabel;

        private static ContextMenu s_instance;


        /// <summary>
        /// Buttons of the current menu, indexed like the context's actions; a slot stays null when
        /// a prefab copy lacks a Button.
        /// </summary>
        [SerializeField]
        private Button[] m_pMenuItems = new Button[0];

        private UIContext m_pContext;

        protected override void Awake()
        {
            if (s_instance == null) s_instance = this;
            else
            {
                // A duplicate returns before subscribing ClearMenu or calling base.Awake, and its
                // Start then destroys its component.
                Debug.LogError("Something wrong in your UI structure. This copy of ContextMenu on gameObject:\n" + transform.GetFullName() + "\nis excess and will be unmanaged! The first one is on the\n" + s_instance.transform.GetFullName() + "\ngameObject. Only one must survive! :)");
                return;
            }

            CloseCallback += ClearMenu;

            base.Awake();
        }

        private void Start()
        {
            if (s_instance != null && s_instance != this)
            {
                Destroy(this);
            }
        }

        public void OpenMenu(string caption, UIContext context)
        {
            if (context == null || m_pButtonPrefab == null)
            {
                return;
            }

            if (m_pMenuItems.Length > 0)
            {
                ClearMenu();
            }

            // The caption is translated with T() before display.
            labelText = caption.T();
            m_pContext = context;

            var actions = m_pContext.actions;
            m_pMenuItems = new Button[actions.Length];
            // Rows go downward from y = -60 in steps of 62: three actions sit at -60, -122 and
            // -184, leaving yPos at -246; a discarded prefab copy takes no row.
            var yPos = -60;

            for (var i = 0; i < actions.Length; i++)
            {
                var go = Instantiate(m_pButtonPrefab) as GameObject;
                if (!go.activeSelf) NGUITools.SetActive(go, true);
                go.name = "Button_" + i;
                go.transform.parent = transform;
                go.transform.localScale = Vector3.one;
                var button = go.GetComponent<Button>();
                if (button == null)
                {
                    Log.Error("Button component of ContextMenu button \"" + go.transform.GetFullName() + "\" is null!");
                    Destroy(go);
                    continue;
                }
                button.transform.localPosition = new Vector3(0, yPos, button.transform.localPosition.z); yPos -= 62;

                // For closing actions Close is added ahead of the callback, so it comes first in
                // the click list.
                if (actions[i].closeContextMenu)
                {
                    button.button.onClick.Add(new EventDelegate(Close));
                }
                
                button.button.onClick.Add(new EventDelegate(actions[i].callback));
                button.label.text = actions[i].labelText.T();

                m_pMenuItems[i] = button;
            }
            Open();

            // The background spans all rows plus a 5-unit margin; the three-row example gives 251.
            m_pBackground.height = -yPos + 5;
            // Over another popup the menu is centered and made translucent, buttons included;
            // otherwise it opens at the mouse fully opaque, with button colors left as they are.
            if (SceneUIManager.state == UIState.PopupWindow)
            {
                UITools.CenterOnScreen(m_pBackground);
                SetOpacity(SceneUIConsts.OPACITY_CONTEXT_MENU, true);
            }
            else
            {
                UITools.SetOnMouse(m_pBackground);
                SetOpacity(1, false);
            }

        }
        
        private void ClearMenu()
        {
            for (var i = 0; i < m_pMenuItems.Length; i++)
            {
                // Destroys each button's whole GameObject; null slots are skipped.
                if (m_pMenuItems[i] != null) Destroy(m_pMenuItems[i].gameObject);
            }
            m_pMenuItems = new Button[0];
            m_pContext = null;
        }

        private void SetOpacity(float opacity, bool changeButtonsOpacity)
        {
            if(m_pBackground != null)
            {
                m_pBackground.color = UITools.ChangeColorOpacity(m_pBackground.color, opacity);
            }

            if(changeButtonsOpacity)
            {
                for (var i = 0; i < m_pMenuItems.Length; i++)
                {
                    // Skips empty slots and buttons without a sprite; for the rest the sprite and
                    // the UIButton default, disabled, hover and pressed colors all get the new
                    // alpha.
                    if (m_pMenuItems[i] == null || m_pMenuItems[i].sprite == null) continue;
                    m_pMenuItems[i].sprite.color = UITools.ChangeColorOpacity(m_pMenuItems[i].sprite.color, opacity);
                    m_pMenuItems[i].button.defaultColor = UITools.ChangeColorOpacity(m_pMenuItems[i].button.defaultColor, opacity);
                    m_pMenuItems[i].button.disabledColor = UITools.ChangeColorOpacity(m_pMenuItems[i].button.disabledColor, opacity);
                    m_pMenuItems[i].button.hover = UITools.ChangeColorOpacity(m_pMenuItems[i].button.hover, opacity);
                    m_pMenuItems[i].button.pressed = UITools.ChangeColorOpacity(m_pMenuItems[i].button.pressed, opacity);
                }
            }
        }

        public static ContextMenu instance { get { return s_instance; } }

        public override bool isImportant { get { return false; } }
        public override bool isOpenedOnlyWhilePlayerAlive { get { return false; } }
        public override bool blockBackgroundActions { get { return true; } }

        public string labelText
        {
            get { return m_pLabel.text; }
            set { m_pLabel.text = value; }
        }

        /// <summary>
        /// Reads the background's left and top anchor offsets with its size, and writes through
        /// SetRect.
        /// </summary>
        public Rect position
        {
            get { return new Rect(m_pBackground.leftAnchor.absolute, m_pBackground.topAnchor.absolute, m_pBackground.width, m_pBackground.height); }
            set { m_pBackground.SetRect(value.xMin, value.yMin, value.width, value.height); }
        }
    }
}
