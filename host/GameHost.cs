using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using UnityEngine;

namespace Host
{
	/// <summary>
	/// Does Unity's part for the game: points the engine stand-in at the Resources and data folders, creates the
	/// first object of the first scene, runs frames at a fixed step and turns typed commands into input.
	/// </summary>
	public sealed class GameHost
	{
		/// <summary>
		/// 0.02 s of game time per frame, so 50 frames make one game second. Wait converts seconds
		/// to frames with this value.
		/// </summary>
		public const float FRAME_TIME = 0.02f;
		public const int DRAG_STEPS = 10;

		private readonly TextWriter m_pOutput;

		public GameHost(string dataPath, TextWriter output)
		{
			m_pOutput = output;

			// A new start: no objects and no active profile left from a game run earlier in this process, and the same
			// random sequence on every start, so that a run repeats for the same input.
			EngineLoop.Reset();
			alrato.PlayerProfile.Deactivate();
			UnityEngine.Random.seed = 0;
			// Unity's dataPath has no trailing separator, so any separator AppContext leaves at
			// the end is trimmed.
			Application.dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
			Application.persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);

			// The first object of the first scene: the game's loader, which makes the rest and shows the main menu.
			new GameObject("_Loader", typeof(alrato.LoadManager));
			// Two frames run before the first command, so the loader has had its first updates
			// when the script starts.
			Frame();
			Frame();
		}

		public bool quit { get; private set; }

		public void Frame()
		{
			EngineLoop.Step(FRAME_TIME);
		}

		public void Wait(float seconds)
		{
			// Rounds to the nearest whole frame, with a tie going down: 1 s gives 50 frames, 0.03
			// s gives one, and 0 or less gives none. The half-frame margin stops float sums such
			// as 49 × 0.02 from adding a frame.
			for (float t = 0.0f; t < seconds - FRAME_TIME * 0.5f; t += FRAME_TIME)
				Frame();
		}

		// Runs one command line; returns false on an unknown command or bad arguments.
		public bool Execute(string line)
		{
			// A null separator array splits on any whitespace, and empty entries are dropped, so a
			// run of spaces and tabs counts as one separator.
			string[] args = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are comments and count as run.
			if (args.Length == 0 || args[0].StartsWith("#"))
				return true;

			try
			{
				switch (args[0])
				{
				case "wait":
					Wait(Float(args, 1));
					return true;
				case "key":
					// The key is down for exactly one frame and up for the next, so a tap gives a
					// press and a release in separate frames.
					Input.SetKey(Key(args[1]), true);
					Frame();
					Input.SetKey(Key(args[1]), false);
					Frame();
					return true;
				case "hold":
					Input.SetKey(Key(args[1]), true);
					Frame();
					return true;
				case "release":
					Input.SetKey(Key(args[1]), false);
					Frame();
					return true;
				case "mouse":
					Input.SetMousePosition(new Vector3(Float(args, 1), Float(args, 2), 0.0f));
					Frame();
					return true;
				case "click":
				case "rclick":
					// The path is taken from the raw rest of the line, not from args, so it may
					// hold spaces.
					Click(Rest(line), args[0] == "click" ? -1 : -2);
					return true;
				case "drag":
					Drag(Paths(Rest(line)));
					return true;
				case "screen":
					foreach (string text in NGUIScreen.Lines())
						m_pOutput.WriteLine(text);
					return true;
				case "spawn":
					Spawn(args);
					return true;
				case "place":
					Place(args);
					return true;
				case "quit":
					quit = true;
					return true;
				}
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				// a mistyped key name or number, or a missing argument
				m_pOutput.WriteLine("bad command: " + line + " (" + e.Message + ")");
				return false;
			}

			// Reached only when the command word matches no case.
			m_pOutput.WriteLine("unknown command: " + line);
			return false;
		}

		public void Run(TextReader input)
		{
			string line;
			// Stops at the quit command, when the game quits, or at the end of input. A failed
			// command does not stop the run.
			while (!quit && !Application.isQuitting && (line = input.ReadLine()) != null)
				Execute(line);
		}

		// An entity of the object id, spawned through the game's own code as its spawners do.
		private void Spawn(string[] args)
		{
			// Needs an id and three coordinates. A missing one throws IndexOutOfRangeException,
			// which Execute reports.
			int id = int.Parse(args[1], CultureInfo.InvariantCulture);
			alrato.BaseEntityData data = alrato.ObjectTools.CreateBaseEntityData(id);
			if (data == null || alrato.ObjectTools.SpawnBaseEntity(data, Position(args, 2), Quaternion.identity) == null)
				m_pOutput.WriteLine("nothing spawned for " + id);
			Frame();
		}

		// A prefab instance of the level, as a loaded scene holds it.
		private void Place(string[] args)
		{
			GameObject prefab = Resources.Load(args[1]) as GameObject;
			if (prefab == null)
			{
				m_pOutput.WriteLine("no prefab at " + args[1]);
				return;
			}
			// Keeps the prefab's own rotation. The name drops the "(Clone)" that Instantiate adds,
			// so commands can find the object by the prefab name.
			GameObject go = UnityEngine.Object.Instantiate(prefab, Position(args, 2), prefab.transform.rotation) as GameObject;
			go.name = prefab.name;
			// A level's obstacles are baked into its path graph: the piece's are marked as spawned ones are.
			foreach (Collider c in go.GetComponentsInChildren<Collider>())
			{
				// Only enabled, solid colliders whose layer bit is set in the obstacle mask count,
				// and only when a PathManager exists.
				if (c.enabled && !c.isTrigger && (alrato.Consts.LM_PATHFINDING_OBSTACLE & (1 << c.gameObject.layer)) != 0 && alrato.PathManager.instance != null)
					alrato.PathManager.instance.UpdatePathArea(new alrato.UpdatePathData(c.bounds, false));
			}
			Frame();
		}

		private static Vector3 Position(string[] args, int i)
		{
			return new Vector3(Float(args, i), Float(args, i + 1), Float(args, i + 2));
		}

		// An NGUI click (button -1 left, -2 right) on the UI object at the path.
		private void Click(string path, int button)
		{
			GameObject go = Find(path);
			// Find has already written a line for a missing object, so only an object that takes
			// no click is reported here.
			if (go != null && !UICamera.Click(go, button))
				m_pOutput.WriteLine("nothing to click at " + path);
			Frame();
		}

		// Presses on the first object, moves to the second over a few frames and lets go there.
		private void Drag(string[] paths)
		{
			if (paths.Length != 2)
			{
				m_pOutput.WriteLine("drag needs two object paths (quote a path with spaces)");
				return;
			}

			GameObject from = Find(paths[0]), to = Find(paths[1]);
			if (from == null || to == null)
				return;
			if (!UICamera.Press(from, -1))
			{
				m_pOutput.WriteLine("nothing to drag at " + paths[0]);
				return;
			}

			Frame();
			// Step i moves i/10 of the way (0.1, 0.2 … 1.0), so the pointer is on the target
			// before the release. The whole drag takes 12 frames.
			for (int i = 1; i <= DRAG_STEPS; ++i)
			{
				UICamera.MoveTowards(to, (float)i / DRAG_STEPS);
				Frame();
			}
			UICamera.Release(to);
			Frame();
		}

		private GameObject Find(string path)
		{
			// GameObject.Find sees only active objects. A path containing '/' is matched down the
			// hierarchy.
			GameObject go = GameObject.Find(path);
			if (go == null)
				m_pOutput.WriteLine("no object at " + path);
			return go;
		}

		// The line after the command word.
		private static string Rest(string line)
		{
			line = line.Trim();
			int space = line.IndexOfAny(new char[] { ' ', '\t' });
			// For example, "click  UI Root/Button" gives "UI Root/Button". A bare command word
			// gives an empty string.
			return space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		}

		// Paths separated by spaces, or each in double quotes when it holds spaces.
		private static string[] Paths(string text)
		{
			if (text.IndexOf('"') < 0)
				return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

			List<string> paths = new List<string>();
			// Splitting on quotes leaves quoted text at odd indices. For example, "\"UI Root/A B\"
			// Target" gives "", "UI Root/A B", " Target", hence the paths "UI Root/A B" and
			// "Target". After an unmatched quote, the rest of the text is one path.
			string[] parts = text.Split('"');
			for (int i = 0; i < parts.Length; ++i)
			{
				if (i % 2 == 1)
					paths.Add(parts[i]);
				else
					paths.AddRange(parts[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			}
			return paths.ToArray();
		}

		private static float Float(string[] args, int i)
		{
			// Invariant culture, so "0.5" parses the same under every system locale.
			return float.Parse(args[i], CultureInfo.InvariantCulture);
		}

		private static KeyCode Key(string name)
		{
			// Case-insensitive: "space" and "Space" both give KeyCode.Space.
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}
}
