// Stand-in for the engine's scene files: the scenes in build order and the components their root
// objects hold. A class not yet in the build is named here and reported when the table is read.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class SceneTable
	{
		static readonly string[][] Scenes =
		{
			new[] { "TopScene", "LoginSceneController", "AdIDManager", "AdjustStarter", "SmartBeatManager" },
			new[] { "BaseScene", "BaseContainer", "ApplicationManager", "ScreenManager", "InputLocker", "StatusBarManager" },
			new[] { "BaseDialogScene", "DialogManager" },
		};

		/// <summary>Registers every scene with the engine; answers the classes not yet in the build.</summary>
		public static List<string> Register()
		{
			var missing = new List<string>();
			var game = typeof(SimpleSingleton<>).Assembly;
			foreach (string[] scene in Scenes)
			{
				var roots = new List<Type>();
				for (int i = 1; i < scene.Length; i++)
				{
					Type type = game.GetType(scene[i]);
					if (type == null)
						missing.Add(scene[0] + "/" + scene[i]);
					else
						roots.Add(type);
				}
				SceneManager.RegisterScene(scene[0], roots.ToArray());
			}
			return missing;
		}
	}
}
