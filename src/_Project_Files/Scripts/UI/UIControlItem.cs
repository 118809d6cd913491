/*
 * One row of a controls list: a translated action title and the input text InputManager gives for
 * that action.
 */
using UnityEngine;

namespace alrato
{
    public class UIControlItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel m_pLabelName;
        [SerializeField]
        private UILabel m_pLabelButton;

        /// <summary>
        /// Kept from Init so UpdateButtonValue can refresh the input text later; empty until Init
        /// succeeds.
        /// </summary>
        private string m_pActionName = string.Empty;

        public void Init(string actionName, string fullName)
        {
            // Both names must be non-empty; otherwise nothing is stored or shown.
            if (string.IsNullOrEmpty(actionName) || string.IsNullOrEmpty(fullName))
            {
                Debug.LogError("Name and/or FullName is null or empty!");
                return;
            }
            m_pActionName = actionName;

            if (m_pLabelName == null)
                Debug.Log("\"Name\" Label is not set in inspector!");
            else
                m_pLabelName.text = Tr.T(fullName);
            
            if (m_pLabelButton == null)
                Debug.Log("\"Button\" Label is not set in inspector!");
            else
                UpdateButtonValue();
        }

        public void UpdateButtonValue()
        {
            // Does nothing before a successful Init or without a button label.
            if (m_pLabelButton == null || string.IsNullOrEmpty(m_pActionName)) return;

            m_pLabelButton.text = InputManager.GetText(m_pActionName);
        }
    }
}
