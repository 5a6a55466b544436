using System;
using System.IO;
using System.Reflection;
using Norvelia.Core.Client.Modules;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts on a clean engine with its own data folder, against one server stand-in.</summary>
	public abstract class Fixture : IDisposable
	{
		public static readonly global::Server.StandInServer Server = global::Server.StandInServer.Start(0, 0);
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected Fixture()
		{
			Directory.CreateDirectory(DataPath);
			Launch(Server);
		}

		/// <summary>A new start of the program on this data folder against this server: a clean engine and the game's static state as at launch.</summary>
		protected void Launch(global::Server.StandInServer server)
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = DataPath;
			CoreSettings settings = (CoreSettings)Resources.Load("Settings/Core", typeof(CoreSettings));
			settings.ServerAddress = "http://127.0.0.1:" + server.HttpPort + "/";
			settings.SocketPort = server.TcpPort;
			FreshPlayer();
			Norvelia.Localization.CurrentLanguage = Norvelia.Core.Shared.Models.Client.Languages.Default;
			foreach (Type type in new[] { typeof(ServerManager), typeof(PreviewLabs.PlayerPrefs) })
				foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
					if (!field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			CritterEscape.Initialized = false;
			Host.Scenes.RegisterAll();
		}

		/// <summary>Starts the game as a player does: the Loading scene, until the main menu opens.</summary>
		protected static void StartFromLoading()
		{
			EngineHost.LoadScene(Host.Scenes.First);
			RunUntil(() => EngineHost.ActiveSceneName == "UI_Main");
			EngineHost.Frame();
		}

		/// <summary>Player is static: each test starts from a fresh player's defaults.</summary>
		static void FreshPlayer()
		{
			Player.SetData(null);
			Player.SetLevels(null);
			Player.GenerateData();
		}

		/// <summary>Runs frames, giving the server stand-in time to answer between them, until the condition holds.</summary>
		protected static void RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				EngineHost.Frame();
				System.Threading.Thread.Sleep(2);
			}
			Assert.True(condition(), "condition not reached within " + maxFrames + " frames");
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			FreshPlayer();
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
