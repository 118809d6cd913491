/*
 * Help button that opens itself on Awake and, when clicked, asks the scene's hint window to show
 * the hint named by m_pHintID.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Represents helpbutton in GUI.
	/// </summary>
	public class WindowHelpButton : UIWindow
	{
		/// <summary>
		/// Null or empty values are ignored, so the previous id stays.
		/// </summary>
		public string hintId { get { return m_pHintID; } set { if (!string.IsNullOrEmpty(value)) m_pHintID = value; } }

		protected override void Awake()
		{
			if (collider == null) gameObject.AddComponent<BoxCollider>();
			
			base.Awake();
			
			Open();
		}
		
		void OnClick()
		{
			if (string.IsNullOrEmpty(m_pHintID)) return;
			
			SceneUIManager.instance.hintWindow.ShowHint(m_pHintID);
		}
		
		[SerializeField] private string m_pHintID;
	}
}
