using UnityEngine;

namespace alrato
{
    public class UIScroller : MonoBehaviour
    {
        // [REFERENCES BY INSPECTOR]:
        // - If scroller is not a child of scrollbar then we can manually set scroller's scroll view:
        [SerializeField] public UIScrollView m_targetScrollView;

        private void Awake()
        {
            // Without an explicit target, the nearest UIScrollView above this object is used.
            if (m_targetScrollView == null)
                m_targetScrollView = UITools.FindComponentUpwards<UIScrollView>(transform);
        }

        /// <summary>
        /// NGUI sends OnScroll for the mouse wheel. The delta is forwarded unchanged, and nothing
        /// happens without a scroll view.
        /// </summary>
        private void OnScroll(float delta)
        {
            if (m_targetScrollView != null)
            {
                m_targetScrollView.Scroll(delta);
            }
        }
    }
}
