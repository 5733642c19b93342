using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>A fresh player for one test: empty loop and scenes, its own data folder.</summary>
	public static class Fresh
	{
		public static string Player()
		{
			EngineLoop.Reset();
			UnityEngine.SceneManagement.SceneManager.ClearTable();
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
			return folder;
		}
	}

	/// <summary>
	/// The game as the Player starts it: a fresh player with the scene table, the server stand-in on
	/// a free port, and TopScene loaded.
	/// </summary>
	public sealed class Started : IDisposable
	{
		public readonly GameServer.Server Server;

		public Started() : this(GameServer.Server.Start(), true) {}

		/// <summary>Starts again on the same server and data folder (a second run of the game).</summary>
		public Started(GameServer.Server server, bool freshData)
		{
			if (freshData)
				Fresh.Player();
			else
				EngineLoop.Reset();
			Server = server;
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
			Player.SceneTable.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
			EngineLoop.Step();
		}

		public static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
		public static void Until(Func<bool> condition, string what, int maxFrames = 3000)
		{
			if (!EngineLoop.RunUntil(condition, maxFrames))
				throw new Xunit.Sdk.XunitException("never happened: " + what);
		}

		public void Dispose()
		{
			Server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		}
	}
}
