/*
 * Scales a widget uniformly when the horizontal UI scale exceeds the vertical one, recomputing on
 * Start and on each UIManager.ResolutionChanged event; without a UIWidget the component removes
 * itself.
 */
using UnityEngine;

namespace alrato
{
    [ExecuteInEditMode]
    public class UIUseMaxRatio : MonoBehaviour
    {
        private UIWidget m_pWidget;

    	
    	void Awake ()
        {
            if (m_pWidget == null) m_pWidget = transform.GetComponent<UIWidget>();
            if (m_pWidget == null)
            {
                Destroy(this);
                return;
            }
            if (UIManager.instance)
                UIManager.instance.ResolutionChanged += OnResolutionChanged;
    	}

        private void Start()
        {
            OnResolutionChanged();
        }

        void OnDestroy()
        {
            if (UIManager.instance)
                UIManager.instance.ResolutionChanged -= OnResolutionChanged;
        }

        [UnityEngine.ContextMenu("Execute")]
        void OnResolutionChanged()
        {
            if (m_pWidget == null) return;

            var scaleX = UIManager.xScale;
            var scaleY = UIManager.yScale;

            // Example: xScale 1.5 and yScale 1.2 give 1.25; when xScale is not larger the scale is
            // 1.
            var scale = scaleX > scaleY ? scaleX / scaleY : 1;
            m_pWidget.transform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
