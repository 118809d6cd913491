using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The side of the LUCH a panel takes.
	/// </summary>
	public enum PanelSide
	{
		Left = 0,
		Right
	}

	/// <summary>
	/// The tab of a LUCH panel: its button opens the panel, its sprite shows whether the panel is the one shown
	/// (SceneUIConsts.ACTIVE_TAB_TEXTURE / INACTIVE_TAB_TEXTURE).
	/// </summary>
	[AddComponentMenu("CyroZo/UI/Panel Tab")]
	public class UIPanelTab : MonoBehaviour
	{
		// the button and the background sprite (found on the tab when not set)
		public UIButton m_button = null;
		public UISprite m_background = null;

		#region MonoBehaviour
		protected virtual void Awake()
		{
			FindParts();
		}
		#endregion

		#region Methods
		public void SetState(bool active)
		{
			FindParts();

			if (m_background != null)
			{
				m_background.spriteName = active ? SceneUIConsts.ACTIVE_TAB_TEXTURE : SceneUIConsts.INACTIVE_TAB_TEXTURE;
			}
		}

		private void FindParts()
		{
			if (m_button == null)
			{
				m_button = GetComponent<UIButton>();
			}

			if (m_background == null)
			{
				m_background = GetComponent<UISprite>();
				if (m_background == null)
				{
					m_background = GetComponentInChildren<UISprite>();
				}
			}
		}
		#endregion

		#region Properties
		public UIButton button
		{
			get
			{
				FindParts();
				return m_button;
			}
		}
		#endregion
	}
}
