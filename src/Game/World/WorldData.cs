using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// One scene of the world in a game: whether it was ever saved (a new scene is filled by its spawners) and the
	/// saved state of its entities and objects (SceneManager.Serialize).
	/// </summary>
	public class WorldScene
	{
		private SceneInfo m_pInfo;
		private bool m_pIsNew = true;
		private Value m_pData = Value.invalid;

		public WorldScene(SceneInfo info)
		{
			m_pInfo = info;
		}

		// Back to never visited.
		public void Reset()
		{
			m_pIsNew = true;
			m_pData = Value.invalid;
		}

		public SceneInfo info { get { return m_pInfo; } }

		// the level of the same name
		public string id { get { return m_pInfo.id; } }
		public string name { get { return m_pInfo.name; } }

		public bool isNew
		{
			get { return m_pIsNew; }
			set { m_pIsNew = value; }
		}

		// the saved state, invalid while not read from the profile
		public Value data
		{
			get { return m_pData; }
			set { m_pData = value; }
		}
	}

	/// <summary>
	/// The world of one game: the scenes with their saved state, the scene the player is in, and the values the new
	/// game drew for the world's random elements (door codes, ...).
	/// The world's own state goes with the game data (Serialize/Deserialize); each scene's state is kept in the
	/// profile's world folder as "(scene id).dat", written by SaveScene and read when the scene is loaded again.
	/// WorldData.instance is the world of the active profile (else the last one made).
	/// </summary>
	public sealed class WorldData : ISerializable
	{
		public const int C_VERSION = 1;
		public const string C_SCENE_FILE_EXTENSION = ".dat";

		private static WorldData s_instance = null;

		private WorldInfo m_pInfo;
		private Dictionary<string, WorldScene> m_pScenes = new Dictionary<string, WorldScene>();
		private Dictionary<string, Value> m_pRandomElementValues = new Dictionary<string, Value>();
		private WorldScene m_pCurrentScene = null;

		public WorldData(WorldInfo info)
		{
			m_pInfo = info;

			if (info != null)
			{
				foreach (SceneInfo scene in info.scenes)
				{
					m_pScenes[scene.id] = new WorldScene(scene);
				}
			}

			s_instance = this;
		}

		#region World
		// A new game's world: every scene new, a value drawn for every random element.
		public bool Generate()
		{
			m_pRandomElementValues.Clear();

			if (m_pInfo != null)
			{
				foreach (KeyValuePair<string, ValueList> element in m_pInfo.randomElements)
				{
					if (element.Value != null && element.Value.Count > 0)
					{
						m_pRandomElementValues[element.Key] = element.Value[Random.Range(0, element.Value.Count)];
					}
				}
			}

			foreach (WorldScene scene in m_pScenes.Values)
			{
				scene.Reset();
			}

			m_pCurrentScene = null;

			return true;
		}

		// The value this game drew for the random element, invalid for an unknown one.
		public Value GetWorldRandomElementValue(string uid)
		{
			Value value;
			if (uid == null || !m_pRandomElementValues.TryGetValue(uid, out value))
			{
				return Value.invalid;
			}

			return value;
		}

		public EntryPointInfo GetEntryPoint(string uid)
		{
			return m_pInfo != null && uid != null ? m_pInfo.GetEntryPoint(uid) : null;
		}

		public WorldScene GetScene(string id)
		{
			return m_pScenes.TryGetValue(id);
		}
		#endregion

		#region Scenes
		// Makes the scene the current one, with its saved state read from the profile if it was visited.
		public bool LoadScene(WorldScene scene)
		{
			if (scene == null || GetScene(scene.id) != scene)
			{
				return false;
			}

			if (!scene.isNew && !scene.data.isValid)
			{
				string path = GetScenePath(scene.id);
				if (path != null && Tools.FileIsExists(path))
				{
					scene.data = JSON.Load(path);
				}

				if (!scene.data.isValid)
				{
					Log.Warning("World: no saved state of the scene '" + scene.id + "', it is filled anew");
					scene.Reset();
				}
			}

			m_pCurrentScene = scene;
			return true;
		}

		// Keeps the state of the running scene as the current scene's, and writes it to the active profile.
		public bool SaveScene()
		{
			if (m_pCurrentScene == null || SceneManager.instance == null)
			{
				return false;
			}

			Value data = SceneManager.instance.Serialize(Value.invalid);
			if (!data.isValid)
			{
				return false;
			}

			m_pCurrentScene.data = data;
			m_pCurrentScene.isNew = false;

			string path = GetScenePath(m_pCurrentScene.id);
			if (path != null)
			{
				return JSON.Save(path, data);
			}

			return true;
		}

		// Puts the saved state of the current scene into the loaded level (nothing for a new scene).
		public bool DeserializeScene()
		{
			if (m_pCurrentScene == null || m_pCurrentScene.isNew || !m_pCurrentScene.data.isValid || SceneManager.instance == null)
			{
				return false;
			}

			return SceneManager.instance.Deserialize(m_pCurrentScene.data);
		}

		// "(profile)/world/(scene id).dat", or null without an active profile
		private static string GetScenePath(string id)
		{
			PlayerProfile profile = PlayerProfile.instance;
			if (profile == null)
			{
				return null;
			}

			return profile.scenesPath + id + C_SCENE_FILE_EXTENSION;
		}
		#endregion

		#region ISerializable
		// { version, random_elements: { uid: value }, scenes: { id: { new } }, current_scene }
		public Value Serialize()
		{
			ValueDictionary data = new ValueDictionary();
			data["version"] = C_VERSION;

			ValueDictionary elements = new ValueDictionary();
			foreach (KeyValuePair<string, Value> element in m_pRandomElementValues)
			{
				elements[element.Key] = element.Value;
			}
			data["random_elements"] = elements;

			ValueDictionary scenes = new ValueDictionary();
			foreach (WorldScene scene in m_pScenes.Values)
			{
				ValueDictionary sceneData = new ValueDictionary();
				sceneData["new"] = scene.isNew;
				scenes[scene.id] = sceneData;
			}
			data["scenes"] = scenes;

			data["current_scene"] = m_pCurrentScene != null ? m_pCurrentScene.id : string.Empty;

			return data;
		}

		public bool Deserialize(Value value)
		{
			ValueDictionary data = value.ToDictionary();
			if (data == null)
			{
				return false;
			}

			m_pRandomElementValues.Clear();
			ValueDictionary elements = data.GetValue<ValueDictionary>("random_elements", null);
			if (elements != null)
			{
				foreach (KeyValuePair<string, Value> element in elements)
				{
					m_pRandomElementValues[element.Key] = element.Value;
				}
			}

			foreach (WorldScene scene in m_pScenes.Values)
			{
				scene.Reset();
			}

			ValueDictionary scenes = data.GetValue<ValueDictionary>("scenes", null);
			if (scenes != null)
			{
				foreach (KeyValuePair<string, Value> entry in scenes)
				{
					WorldScene scene = GetScene(entry.Key);
					ValueDictionary sceneData = entry.Value.ToDictionary();
					if (scene != null && sceneData != null)
					{
						scene.isNew = sceneData.GetValue<bool>("new", true);
					}
				}
			}

			m_pCurrentScene = GetScene(data.GetValue<string>("current_scene", string.Empty));

			return true;
		}
		#endregion

		#region Properties
		public static WorldData instance
		{
			get
			{
				PlayerGameData game = PlayerGameData.instance;
				if (game != null && game.world != null)
				{
					return game.world;
				}

				return s_instance;
			}
		}

		public WorldInfo info
		{
			get { return m_pInfo; }
		}

		// the scene the player is in (or goes to), null before the first load
		public WorldScene currentScene
		{
			get { return m_pCurrentScene; }
		}
		#endregion
	}
}
