/*
 * Drives an NGUI popup list from a two-way enumerator, so that one setting can be shown and
 * changed. Awake builds the enumerator from the inspector fields and fills the popup with one name
 * per value in its window. It then subscribes to popup changes and pulls the stored setting
 * through getter. When the user picks an entry, the selected index becomes the enumerator position
 * and onChange tells the owner to read current.
 */
using System;
using UnityEngine;

namespace alrato
{
    [Serializable]
    public class QualityOptionsDropDown : MonoBehaviour
    {
        private IBothSideEnumerator m_pEnumerator;
        public EventDelegate.Callback onChange;
        public UIPopupList m_dropDown;
        public delegate int IntDelegate();
        public IntDelegate getter;
        public BothSideEnumAvailableEnums m_usedType;
        /// <summary>
        /// -1 leaves a bound or the start value unset for PreferencesEnumerator; for the Int kind
        /// these go to IntBothSideEnumerator instead.
        /// </summary>
        public int m_min = -1;
        public int m_max = -1;
        public int m_startValue = -1;
        public int[] m_possibleIntValues = new int[] { };
        private void Awake()
        {
            if (m_dropDown == null)
            {
                m_dropDown = transform.GetComponent<UIPopupList>();
            }
            if (m_dropDown == null)
            {
                Debug.LogWarning("\"QualityOptionsDropDown\" component of \"" + Tools.GetFullName(transform) +
                    "\" GameObject never used (UIPopupList component not found)");
                return;
            }
            if (m_usedType == BothSideEnumAvailableEnums.Int)
            {
                if (m_possibleIntValues.Length == 0)
                {
                    m_pEnumerator = new IntBothSideEnumerator(m_min, m_max);
                }
                else
                {
                    m_pEnumerator = new IntBothSideEnumerator(m_possibleIntValues);
                }
                m_pEnumerator.current = m_startValue;
            }
            else
            {
                m_pEnumerator = new PreferencesEnumerator(m_usedType, m_min, m_max, m_startValue);
            }
            // Filling must follow enumerator creation and come before GetValue, because the
            // current setter indexes items by currentPos.
            FillList();
            m_dropDown.onChange.Add(new EventDelegate(UpdateValueFromDropDown));
            GetValue();
        }
        private void OnEnable()
        {
            GetValue();
        }
        public void FillList()
        {
            // Items are added in window order, so popup index i matches enumerator position i,
            // which UpdateValueFromDropDown and the current setter rely on.
            for (int counter = 0; counter < m_pEnumerator.Count; counter++)
            {
                string tempString = m_pEnumerator.GetName(m_pEnumerator[counter]);
                m_dropDown.items.Add(tempString);
                if (counter == currentPos)
                {
                    m_dropDown.value = tempString;
                }
            }
        }
        public bool GetValue()
        {
            // Without a getter, nothing is read and false is returned; OnEnable calls this again
            // to pick up changes made while disabled.
            if (getter == null)
            {
                return false;
            }
            current = getter();
            return true;
        }
        private void UpdateValueFromDropDown()
        {
            currentPos = UITools.GetPopupSelectedIndex(UIPopupList.current);
            if (onChange != null)
            {
                onChange();
            }
        }
        public int current
        {
            get { return m_pEnumerator.current; }
            set
            {
                if (m_pEnumerator == null)
                {
                    Debug.LogError(Tools.GetFullName(transform));
                    return;
                }
                // Only a changed value updates the popup text; the enumerator ignores values
                // outside its window, so the popup keeps its previous entry.
                if (m_pEnumerator.current != value)
                {
                    m_pEnumerator.current = value;
                    if (m_dropDown != null)
                    {
                        m_dropDown.value = m_dropDown.items[currentPos];
                    }
                }
            }
        }
        public int currentPos
        {
            get { return m_pEnumerator.currentPos; }
            set
            {
                m_pEnumerator.currentPos = value;
            }
        }
    }
}
