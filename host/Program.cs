using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		// dotnet run --project host [-- --data <folder>]; commands are read from standard input, one a line.
		public static int Main(string[] args)
		{
			string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FrozenState");
			for (int i = 0; i + 1 < args.Length; ++i)
			{
				if (args[i] == "--data")
					dataPath = args[i + 1];
			}

			GameHost host = new GameHost(dataPath, Console.Out);
			host.Run(Console.In);
			return 0;
		}
	}
}
