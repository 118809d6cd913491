using System.Collections;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The loader: loads a scene of the world (or the main menu scene), prepares the managers for it and emits
	/// ON_LOAD_SCENE_COMPLETED (1) when the scene is ready.
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Load Manager")]
	public sealed class LoadManager : Manager
	{
		#region Signals
		public const int ON_LOAD_SCENE_COMPLETED = 1;
		#endregion

		private static LoadManager s_instance = null;

		private bool m_pIsLoading = false;
		private Value m_pWeatherStart = Value.invalid;

		#region Instance
		protected override void Awake()
		{
			// Only the first LoadManager is kept; any later one removes its own component.
			if (s_instance != null)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;

			DontDestroyOnLoad(gameObject);

			// the core objects, kept across loads
			CreateCore(Consts.P_GAME, Consts.N_GAME);
			CreateCore(Consts.P_WEATHER, Consts.N_WEATHER);
			CreateCore(Consts.P_CAMERA, Consts.N_CAMERA);
			CreateCore(Consts.P_SCENE, Consts.N_SCENE);
			// Taken after the weather core exists. MainSceneProcess restores this state when a
			// game is left.
			m_pWeatherStart = WeatherManager.instance.Serialize();

			Settings.Load();
			alrato.Video.Apply();
			alrato.Audio.Apply();
		}

		protected override void Start()
		{
			base.Start();

			// the main scene: the menu once the scene UI has started
			m_pIsLoading = true;
			StartCoroutine(MainSceneProcess(false));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if ((object)s_instance == this)
			{
				s_instance = null;
			}
		}
		#endregion

		#region Loading
		// Loads the scene of the data and puts the player at its entry (or the saved position).
		public bool StartLoadWorldScene(LoadSceneData data)
		{
			// Only one load runs at a time; a request made during a load returns false.
			if (m_pIsLoading || data == null || data.scene == null)
			{
				return false;
			}

			m_pIsLoading = true;
			StartCoroutine(WorldSceneProcess(data));
			return true;
		}

		// Leaves the game for the main menu scene.
		public bool StartLoadMainScene()
		{
			if (m_pIsLoading)
			{
				return false;
			}

			m_pIsLoading = true;
			StartCoroutine(MainSceneProcess(true));
			return true;
		}

		private IEnumerator WorldSceneProcess(LoadSceneData data)
		{
			// the game stands still until the scene is ready (SceneManager resumes it on ON_LOAD_SCENE_COMPLETED)
			CoreManager.Pause();
			UIManager.instance.ActivateLoadingScreen(true);

			// a scene change: the game is saved with the player at the entry of the next scene
			PlayerProfile profile = PlayerProfile.instance;
			// On the first load the game is not saved and WorldData does not load the scene here.
			if (!data.firstLoad && profile != null)
			{
				profile.Save(GetPlayerPosition(data.scene.id, data.entry));
				WorldData.instance.LoadScene(data.scene);
			}

			// Managers are reset before the level changes and prepared a frame later, once
			// Application.LoadLevel has taken effect.
			ResetManagers();
			Application.LoadLevel(data.scene.id);
			yield return null;

			PrepareManagers();
			WorldData.instance.DeserializeScene();

			// the weather of the saved game
			if (WeatherManager.instance != null && profile != null && profile.data.loadedAWTData != null)
			{
				WeatherManager.instance.Deserialize(profile.data.loadedAWTData.ToValue());
			}

			// the player: at a spawn point of the entry if the level holds it, else at the saved position
			Spawn spawn = data.entry != null ? SceneManager.instance.GetEntrySpawn(data.entry) : null;
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			if (spawn != null)
			{
				position = spawn.position;
				rotation = spawn.rotation;
			}
			else if (profile != null && profile.data.loadedPlayerPosition != null)
			{
				position = profile.data.loadedPlayerPosition["player_position"];
				rotation = Quaternion.Euler(profile.data.loadedPlayerPosition["player_rotation"]);
			}

			// A player already in the world is only moved. A newly spawned one gets the saved
			// player data.
			Player player = Player.instance;
			if (player == null)
			{
				player = Player.Spawn(profile != null ? profile.player : null, position, rotation);
				if (player != null && profile.data.loadedPlayerData != null)
				{
					player.Deserialize(profile.data.loadedPlayerData);
				}
			}
			else
			{
				player.position = position;
				player.rotation = rotation;
			}

			// One more frame passes before the loading screen closes and the signal goes out.
			yield return null;

			UIManager.instance.ActivateLoadingScreen(false);
			m_pIsLoading = false;
			EmitSignal(ON_LOAD_SCENE_COMPLETED);
		}

		private IEnumerator MainSceneProcess(bool leave)
		{
			if (leave)
			{
				CoreManager.Pause();
				UIManager.instance.ActivateLoadingScreen(true);

				// leaving a game: it is saved where the player stands
				PlayerProfile profile = PlayerProfile.instance;
				WorldData world = WorldData.instance;
				// A dead player leaves no save.
				if (profile != null && Player.instance != null && !Player.instance.isDead && world != null && world.currentScene != null)
				{
					profile.Save(GetPlayerPosition(world.currentScene.id, null));
				}

				if (Player.instance != null)
				{
					Player.instance.Despawn();
				}
				PlayerProfile.Deactivate();

				ResetManagers();
				Application.LoadLevel(Consts.S_MAIN);

				// closing the menus resumed the game: it stands still until the main scene is ready; the next new
				// game starts from the weather's start, as the first one does
				CoreManager.Pause();
				WeatherManager.instance.Deserialize(m_pWeatherStart);
			}

			// the scene UI starts on the first frame
			yield return null;

			// The fade is cleared at once, with zero duration.
			UIManager.instance.ActivateFade(false, 0.0f);
			UIManager.instance.ActivateLoadingScreen(false);
			m_pIsLoading = false;
			EmitSignal(ON_LOAD_SCENE_COMPLETED);

			if (SceneUIManager.instance != null)
			{
				SceneUIManager.instance.OpenMainMenu();
			}
		}

		// The position the game data keeps: where the player stands, in the scene, or the entry the player arrives at.
		private static ValueDictionary GetPlayerPosition(string scene, EntryPointInfo entry)
		{
			Player player = Player.instance;

			ValueDictionary position = new ValueDictionary();
			position["player_position_type"] = (int)PlayerPositionType.World;
			// Arriving at an entry stores that entry's uid; leaving a game stores an empty string.
			position["player_position_entry"] = entry != null ? entry.uid : string.Empty;
			position["player_position_scene"] = scene;
			position["player_position"] = player != null ? player.position : Vector3.zero;
			position["player_rotation"] = player != null ? player.rotation.eulerAngles : Vector3.zero;

			return position;
		}

		private void CreateCore(string path, string name)
		{
			GameObject go = Instantiate(Resources.Load(path)) as GameObject;
			// A resource that is not a GameObject is logged and skipped.
			if (go == null)
			{
				Log.Error("Core object '" + path + "' not created!");
				return;
			}

			go.name = name;
			DontDestroyOnLoad(go);
		}

		private static void ResetManagers()
		{
			// Covers every active Manager, this one included.
			foreach (Manager manager in FindObjectsOfType<Manager>())
			{
				manager.Reset();
			}
		}

		private static void PrepareManagers()
		{
			foreach (Manager manager in FindObjectsOfType<Manager>())
			{
				manager.Prepare();
			}
		}
		#endregion

		#region Properties
		public static LoadManager instance
		{
			get { return s_instance; }
		}

		public override int type
		{
			get { return alrato.Manager.Load; }
		}
		#endregion
	}
}
