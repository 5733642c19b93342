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
}
