using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The menu, a child of the scene UI: SceneUIManager opens and closes it and counts it as a full-screen window.
	/// In the main scene it starts a new game (a new default profile) or continues the saved one; in a game it is the
	/// pause screen, whose "Resume" closes it through SceneUIManager.CloseMainMenu (also on the menu key). "Options"
	/// opens and closes the options screen; "Leave" leaves the game (SceneUIHandler.LeaveGame), or quits in the main scene.
	/// </summary>
	[AddComponentMenu("CyroZo/UI/Main Menu Manager")]
	public class MainMenuManager : MonoBehaviour
	{
		public UIButton m_resumeButton = null;
		public UIButton m_newGameButton = null;
		public UIButton m_continueButton = null;
		public UIButton m_optionsButton = null;
		public UIButton m_leaveButton = null;
		public GameObject m_optionsPrefab = null;

		private int m_pOpenFrame = -1;
		private GameObject m_pOptions = null;

		#region MonoBehaviour
		protected virtual void Awake()
		{
			AddClick(m_resumeButton, Resume);
			AddClick(m_newGameButton, NewGame);
			AddClick(m_continueButton, Continue);
			AddClick(m_optionsButton, Options);
			AddClick(m_leaveButton, Leave);
		}

		protected virtual void Update()
		{
			// in a game the key that opened the menu closes it, from the next frame on
			if (isInGame && Time.frameCount != m_pOpenFrame && Control.uiOpenMenu)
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

			// a game is running: the pause screen; else the main menu
			SetButton(m_resumeButton, isInGame);
			SetButton(m_newGameButton, !isInGame);
			SetButton(m_continueButton, !isInGame && PlayerProfile.ProfileIsValid(PlayerProfile.C_DEFAULT_PROFILE_ID));
		}

		public void CloseMenu()
		{
			CloseOptions();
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

		// A new game in the default profile (the one Continue loads), from the story-mode start.
		public void NewGame()
		{
			ValueDictionary data = new ValueDictionary();
			data["player"] = new ValueDictionary();

			PlayerProfile profile = PlayerProfile.Create(data, PlayerProfile.C_DEFAULT_PROFILE_ID);
			profile.CreateGameData(data);

			StartGame(profile, true);
		}

		public void Continue()
		{
			PlayerProfile profile = PlayerProfile.Load(PlayerProfile.C_DEFAULT_PROFILE_ID, Value.invalid);
			if (profile == null)
			{
				Log.Error("The saved game could not be loaded");
				return;
			}

			StartGame(profile, false);
		}

		public void Options()
		{
			if (m_pOptions != null)
			{
				CloseOptions();
			}
			else if (m_optionsPrefab != null)
			{
				m_pOptions = Instantiate(m_optionsPrefab) as GameObject;
				m_pOptions.name = m_optionsPrefab.name;
			}
		}

		public void Leave()
		{
			if (!isInGame)
			{
				Application.Quit();
				return;
			}

			Resume();

			if (SceneUIHandler.instance != null)
			{
				SceneUIHandler.instance.LeaveGame();
			}
		}

		private void StartGame(PlayerProfile profile, bool newGame)
		{
			Resume();

			ValueDictionary data = new ValueDictionary();
			data["new_game"] = newGame;
			data["profile"] = new Value(profile);
			UIHandler.instance.StartGame(data);
		}

		private void CloseOptions()
		{
			if (m_pOptions != null)
			{
				Destroy(m_pOptions);
				m_pOptions = null;
			}
		}

		private static void AddClick(UIButton button, EventDelegate.Callback callback)
		{
			if (button != null)
			{
				button.onClick.Add(new EventDelegate(callback));
			}
		}

		private static void SetButton(UIButton button, bool visible)
		{
			if (button != null)
			{
				NGUITools.SetActive(button.gameObject, visible);
			}
		}
		#endregion

		#region Properties
		// a game is running (the menu is the pause screen)
		private static bool isInGame
		{
			get { return PlayerProfile.instance != null && Player.instance != null; }
		}
		#endregion
	}
}
