using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// A place where the player enters a scene; "out_entry" names the point the player comes out at when it is used
	/// (another scene's point, or itself for a start location).
	/// </summary>
	public class EntryPointInfo
	{
		protected string m_pUid;
		protected string m_pOutEntry;
		protected string m_pScene;

		public EntryPointInfo(string uid, string scene, ValueDictionary parameters)
		{
			m_pUid = uid;
			m_pScene = scene;
			m_pOutEntry = parameters.GetValue<string>("out_entry", string.Empty);
		}

		public string uid { get { return m_pUid; } }
		public string outEntry { get { return m_pOutEntry; } }
		// id of the scene that holds the point
		public string scene { get { return m_pScene; } }
	}

	/// <summary>
	/// A level of the world (a Unity scene of the same id) and its entry points.
	/// </summary>
	public class SceneInfo
	{
		protected string m_pID;
		protected string m_pName;
		protected List<EntryPointInfo> m_pEntryPoints = new List<EntryPointInfo>();

		public SceneInfo(string id, ValueDictionary parameters)
		{
			m_pID = id;
			m_pName = parameters.GetValue<string>("name", id);

			Value entries;
			if (parameters.TryGetValue("entry_points", out entries))
			{
				ValueDictionary d = entries.ToDictionary();
				foreach (string uid in d.Keys)
				{
					m_pEntryPoints.Add(new EntryPointInfo(uid, id, d[uid].ToDictionary()));
				}
			}
		}

		public string id { get { return m_pID; } }
		public string name { get { return m_pName; } }
		public List<EntryPointInfo> entryPoints { get { return m_pEntryPoints; } }
	}

	/// <summary>
	/// The world ("world/world"): its scenes, their entry points, the story-mode start location and the world's
	/// random elements (values a new game picks one of, e.g. door codes).
	/// </summary>
	public class WorldInfo
	{
		protected string m_pName;
		protected string m_pStartLocationUid;
		protected EntryPointInfo m_pStoryModeStartLocation;
		protected List<SceneInfo> m_pScenes = new List<SceneInfo>();
		protected Dictionary<string, SceneInfo> m_pScenesById = new Dictionary<string, SceneInfo>();
		protected Dictionary<string, EntryPointInfo> m_pEntryPoints = new Dictionary<string, EntryPointInfo>();
		protected Dictionary<string, ValueList> m_pRandomElements = new Dictionary<string, ValueList>();

		public WorldInfo(Value parameters)
		{
			ValueDictionary d = parameters.ToDictionary();
			m_pName = d.GetValue<string>("name", string.Empty);
			m_pStartLocationUid = d.GetValue<string>("story_mode_start_location", string.Empty);

			Value scenes;
			if (d.TryGetValue("scenes", out scenes))
			{
				ValueDictionary sd = scenes.ToDictionary();
				foreach (string id in sd.Keys)
				{
					SceneInfo scene = new SceneInfo(id, sd[id].ToDictionary());
					m_pScenes.Add(scene);
					m_pScenesById[id] = scene;
				}
			}

			Value elements;
			if (d.TryGetValue("random_elements", out elements))
			{
				ValueDictionary ed = elements.ToDictionary();
				foreach (string uid in ed.Keys)
				{
					m_pRandomElements[uid] = ed[uid].ToList();
				}
			}
		}

		// indexes the entry points and checks that every link leads somewhere
		public void Prepare()
		{
			m_pEntryPoints.Clear();
			foreach (SceneInfo scene in m_pScenes)
			{
				foreach (EntryPointInfo entry in scene.entryPoints)
				{
					m_pEntryPoints[entry.uid] = entry;
				}
			}

			foreach (EntryPointInfo entry in m_pEntryPoints.Values)
			{
				if (!m_pEntryPoints.ContainsKey(entry.outEntry))
				{
					Log.Warning("World entry point '" + entry.uid + "' leads to an unknown entry point '" + entry.outEntry + "'");
				}
			}

			m_pStoryModeStartLocation = GetEntryPoint(m_pStartLocationUid);
			if (m_pStoryModeStartLocation == null)
			{
				Log.Warning("World has no story mode start location '" + m_pStartLocationUid + "'");
			}
		}

		public EntryPointInfo GetEntryPoint(string uid)
		{
			return m_pEntryPoints.TryGetValue(uid);
		}

		public SceneInfo GetScene(string id)
		{
			return m_pScenesById.TryGetValue(id);
		}

		public string name { get { return m_pName; } }
		public EntryPointInfo storyModeStartLocation { get { return m_pStoryModeStartLocation; } }
		public List<SceneInfo> scenes { get { return m_pScenes; } }
		public Dictionary<string, ValueList> randomElements { get { return m_pRandomElements; } }
	}
}
