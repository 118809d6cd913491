/*
 * Reports whether the mouse is over a UI window, through one static instance registered in Awake
 * and cleared in OnDestroy. With the popup blocker off, it trusts NGUI's OnHover on its own
 * collider: the pointer counts as over a window whenever that collider is not hovered. With the
 * blocker on, it raycasts from the UI camera and looks for a UIWindow on any hit collider.
 */
using UnityEngine;

namespace alrato
{
	public class WindowDetector : MonoBehaviour
	{
		#region Vars
		#region Editor
		
		[SerializeField]
		private Camera m_pCamera;
		
		[SerializeField]
		private BoxCollider m_pPopupBGBlocker;
		
		#endregion 
		//------------------------------------------------------
		#region Game
		
		private static WindowDetector s_instance;
		
		private bool m_pHovered;
		private bool m_pPopupBGBlockerOn;
		
		/// <summary>
		/// The bit mask for the UI layer only, built in Awake for the first instance.
		/// </summary>
		int m_pLayerMask;
		
		#endregion
		//------------------------------------------------------
		#region Properties
		
		public bool detectionOn
		{
			get
			{
				// Reads false when the GameObject has no collider.
				return (collider == null)? false : collider.enabled;
			}
			set
			{
				if(collider != null && collider.enabled != value)
				{
					collider.enabled = value;
				}
			}
		}
		
		public bool popupBlockerOn
		{
			get
			{
				return m_pPopupBGBlockerOn;
			}
			set
			{
				// Assigning the same value does nothing. With no blocker assigned, the flag stays
				// false.
				if(m_pPopupBGBlockerOn == value)
				{
					return;
				}
				if(m_pPopupBGBlocker == null)
				{
					return;
				}
				Debug.Log("PopupBGBlockerOn = " + value);
				m_pPopupBGBlockerOn = value;
				NGUITools.SetActive(m_pPopupBGBlocker.gameObject, m_pPopupBGBlockerOn);
			}
		}
		
		public static WindowDetector instance
		{
			get
			{
				return s_instance;
			}
		}
		
		public bool isMouseOverWindow
		{
			get
			{
				// With the blocker on, the pointer counts only if the raycast finds a window. With
				// it off, not hovering this collider counts as being over a window.
				return m_pPopupBGBlockerOn? SearchForWindow() : !m_pHovered;
			}
		}
		
		#endregion
		#endregion

		#region Initializations
		
		private void Awake()
		{
			if(s_instance == null)
			{
				s_instance = this;
				// Destroy(this) removes only this component, and only at the end of the frame, so
				// the checks below still run for a duplicate.
				m_pLayerMask = 1 << Consts.L_UI;
			}
			else
			{
				Debug.LogError("Something wrong in your UI structure. This copy of WindowDetector on gameObject:\n" +
					Tools.GetFullName(transform) + "\nis excess and will be destroyed! The first one is on the\n" + 
					Tools.GetFullName(s_instance.transform) + "\ngameObject.");
				Destroy(this);
			}
			
			if(collider == null)
			{
				Debug.LogError("Collider of WindowDetector is null!\n" + Tools.GetFullName(transform));
			}
			
			if(m_pCamera == null)
			{
				// Falls back to the camera that renders the UI layer.
				m_pCamera = NGUITools.FindCameraForLayer(Consts.L_UI);
			}
			if(m_pCamera == null)
			{
				Debug.LogError("Camera for WindowDetector is null!\n" + Tools.GetFullName(transform));
			}
			
			if(m_pPopupBGBlocker == null)
			{
				Debug.LogError("PopupBGBlocker is null!\n" + Tools.GetFullName(transform));
			}
			else
			{
				// The blocker starts hidden, matching m_pPopupBGBlockerOn's initial false.
				NGUITools.SetActive(m_pPopupBGBlocker.gameObject, false);
			}
		}
		
		#endregion
		
		#region Messages
		
		private void OnDisable()
		{
			// Clears stale hover state. While hover is false and the blocker is off,
			// isMouseOverWindow reads true.
			m_pHovered = false;
		}
		
		private void OnHover(bool isOver)
		{
			m_pHovered = isOver;
		}
		
		private void OnDestroy()
		{
			// Only the registered instance clears the static, so a destroyed duplicate leaves the
			// first one registered.
			if(s_instance == this)
			{
				s_instance = null;
			}
		}
		
		#endregion
		
		#region Helpers
		
		private bool SearchForWindow()
		{
			if(m_pCamera == null)
			{
				return false;
			}
			// Casts up to 20 units on the UI layer. Any hit whose collider's GameObject holds a
			// UIWindow counts, whatever the hit order.
			RaycastHit[] hits = Physics.RaycastAll(m_pCamera.ScreenPointToRay(Input.mousePosition), 20f, m_pLayerMask);
			for(int ii = 0; ii < hits.Length; ++ii)
			{
				if(hits[ii].collider.GetComponent<UIWindow>() != null)
				{
					return true;
				}
			}
			return false;
		}
		
		#endregion
	}
}
