using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The in-game menu (pause screen), a child of the scene UI: SceneUIManager opens and closes it and counts it as
	/// a full-screen window. Its "Resume" closes it through SceneUIManager.CloseMainMenu (also on the menu key),
	/// its "Leave" leaves the game (SceneUIHandler.LeaveGame).
	/// </summary>
	[AddComponentMenu("CyroZo/UI/Main Menu Manager")]
	public class MainMenuManager : MonoBehaviour
	{
		public UIButton m_resumeButton = null;
		public UIButton m_leaveButton = null;

		private int m_pOpenFrame = -1;

		#region MonoBehaviour
		protected virtual void Awake()
		{
			if (m_resumeButton != null)
			{
				m_resumeButton.onClick.Add(new EventDelegate(Resume));
			}

			if (m_leaveButton != null)
			{
				m_leaveButton.onClick.Add(new EventDelegate(Leave));
			}
		}

		protected virtual void Update()
		{
			// the key that opened the menu closes it, from the next frame on
			if (Time.frameCount != m_pOpenFrame && Control.uiOpenMenu)
			{
				Resume();
			}
		}
		#endregion

		#region Methods
		public void OpenMenu()
		{
			m_pOpenFrame = Time.frameCount;
			NGUITools.SetActive(gameObject, true);
		}

		public void CloseMenu()
		{
			NGUITools.SetActive(gameObject, false);
		}

		public void Resume()
		{
			if (SceneUIManager.instance != null)
			{
				SceneUIManager.instance.CloseMainMenu();
			}
			else
			{
				CloseMenu();
			}
		}

		public void Leave()
		{
			Resume();

			if (SceneUIHandler.instance != null)
			{
				SceneUIHandler.instance.LeaveGame();
			}
		}
		#endregion
	}
}
