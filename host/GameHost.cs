using System;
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
		public const float FRAME_TIME = 0.02f;

		private readonly TextWriter m_pOutput;

		public GameHost(string dataPath, TextWriter output)
		{
			m_pOutput = output;

			EngineLoop.Reset();
			Application.dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
			Application.persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);

			// The first object of the first scene.
			new GameObject("_Core", typeof(alrato.CoreManager), typeof(alrato.InfoManager));
			Frame();
		}

		public bool quit { get; private set; }

		public void Frame()
		{
			EngineLoop.Step(FRAME_TIME);
		}

		public void Wait(float seconds)
		{
			for (float t = 0.0f; t < seconds - FRAME_TIME * 0.5f; t += FRAME_TIME)
				Frame();
		}

		// Runs one command line; returns false on an unknown command.
		public bool Execute(string line)
		{
			string[] args = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0 || args[0].StartsWith("#"))
				return true;

			switch (args[0])
			{
			case "wait":
				Wait(Float(args, 1));
				return true;
			case "key":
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
			case "quit":
				quit = true;
				return true;
			}

			m_pOutput.WriteLine("unknown command: " + line);
			return false;
		}

		public void Run(TextReader input)
		{
			string line;
			while (!quit && !Application.isQuitting && (line = input.ReadLine()) != null)
				Execute(line);
		}

		private static float Float(string[] args, int i)
		{
			return float.Parse(args[i], CultureInfo.InvariantCulture);
		}

		private static KeyCode Key(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}
}
