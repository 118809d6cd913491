using UnityEngine;

namespace alrato
{
    /// <summary>
    /// Options check box: shows a setting on the UIToggle of its object and reports the player's changes.
    /// The owner gives the value with getter (0 off, anything else on) and is told by onChange; intOn is the new value.
    /// </summary>
    public class CheckBox : MonoBehaviour
    {
        public delegate int IntDelegate();

        public IntDelegate getter;
        public EventDelegate.Callback onChange;
        public UIToggle m_toggle;

        private bool m_pLastOn;

        private void Awake()
        {
            if (m_toggle == null)
            {
                m_toggle = transform.GetComponent<UIToggle>();
            }
            if (m_toggle == null)
            {
                Debug.LogWarning("\"CheckBox\" component of \"" + Tools.GetFullName(transform) +
                    "\" GameObject never used (UIToggle component not found)");
                return;
            }
            m_toggle.onChange.Add(new EventDelegate(UpdateValueFromToggle));
            GetValue();
        }

        private void OnEnable()
        {
            GetValue();
        }

        public bool GetValue()
        {
            if (getter == null || m_toggle == null)
            {
                return false;
            }
            m_pLastOn = getter() != 0;
            isOn = m_pLastOn;
            return true;
        }

        private void UpdateValueFromToggle()
        {
            if (isOn == m_pLastOn)
            {
                return;
            }
            m_pLastOn = isOn;
            if (onChange != null)
            {
                onChange();
            }
        }

        public bool isOn
        {
            get { return m_toggle != null && m_toggle.value; }
            set
            {
                if (m_toggle != null && m_toggle.value != value)
                {
                    m_toggle.value = value;
                }
            }
        }

        public int intOn
        {
            get { return isOn ? 1 : 0; }
        }
    }
}
