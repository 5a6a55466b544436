// Host example: plays the engine's part. Starts the server stand-in, registers the scene builders,
// loads the first scene and runs frames, reading typed commands from standard input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = Scenes.First;
			bool server = true;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--no-server") server = false;
				else if (args[i] == "--data" && i + 1 < args.Length) EngineHost.PersistentDataPath = args[++i];
				else scene = args[i];
			}
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			Server.StandInServer running = server ? Server.StandInServer.Start() : null;
			try
			{
				Scenes.RegisterAll();
				EngineHost.LoadScene(scene);
				EngineHost.Frame();
				string line;
				while ((line = Console.ReadLine()) != null)
					if (!Commands.Run(line, Console.Out)) break;
			}
			finally
			{
				if (running != null) running.Stop();
			}
			return 0;
		}
	}
}
