/*
 * Holds inspector references to a button's sprite, label and UIButton and exposes them read-only;
 * ContextMenu sets texts, clicks and colors through them.
 */
using UnityEngine;

namespace alrato
{
    public class Button : MonoBehaviour
    {
        [SerializeField]
        private UISprite m_pSprite;
        [SerializeField]
        private UILabel m_pLabel;
        [SerializeField]
        private UIButton m_pButton;

        /// <summary>
        /// Only the sprite and UIButton are checked; a missing label is not reported.
        /// </summary>
        private void Awake()
        {
            if (m_pSprite == null)
            {
                Debug.LogError("UISprite component for button gameObject \"" + this.transform.GetFullName() + "\" not set in hierarchy!");
            }
            if (m_pButton == null)
            {
                Debug.LogError("UIButton component for button gameObject \"" + this.transform.GetFullName() + "\" not set in hierarchy!");
            }
        }

        public UILabel label { get { return m_pLabel; } }
        public UISprite sprite { get { return m_pSprite; } }
        public UIButton button { get { return m_pButton; } }
    }
}
