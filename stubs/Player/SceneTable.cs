// Stand-in for the engine's scene files: the scenes in build order, the components their root
// objects hold, and the scene data that the game's code reads (animator transitions). A class not
// yet in the build is named here and reported when the table is read.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class SceneTable
	{
		static readonly string[][] Scenes =
		{
			new[] { "TopScene", "UnityEngine.Camera", "LoginSceneController", "AdIDManager", "AdjustStarter", "SmartBeatManager" },
			new[] { "BaseScene", "BaseContainer", "ApplicationManager", "ScreenManager", "InputLocker", "InputManager", "TutorialManager", "WorldManager" },
			new[] { "BaseDialogScene", "DialogManager" },
			new[] { "LoadingScene", "UnityEngine.Camera", "LoadingSceneController" },
			new[] { "ResetScene", "UnityEngine.Camera", "ResetSceneController" },
			new[] { "MaintenanceScene", "UnityEngine.Camera" },
			new[] { "AssetBundleScene", "UnityEngine.Camera", "AssetBundleSceneController" },
			new[] { "MainScene", "UnityEngine.Camera", "MainSceneController" },
		};

		static readonly Dictionary<string, Action<Scene>> Configurations = new Dictionary<string, Action<Scene>>
		{
			{ "BaseScene", ConfigureScreenFade },
			{ "ResetScene", KeepResetController },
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
					Type type = game.GetType(scene[i]) ?? typeof(Camera).Assembly.GetType(scene[i]);
					if (type == null)
						missing.Add(scene[0] + "/" + scene[i]);
					else
						roots.Add(type);
				}
				Action<Scene> configure;
				Configurations.TryGetValue(scene[0], out configure);
				SceneManager.RegisterScene(scene[0], configure, roots.ToArray());
			}
			return missing;
		}

		/// <summary>The reset controller's own object is in its NotResetList, so that it survives to reload scene 0.</summary>
		static void KeepResetController(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				var reset = root.GetComponent<ResetSceneController>();
				if (reset != null)
					reset.NotResetList.Add(root);
			}
		}

		/// <summary>The screen overlay's animator: FadeIn true plays "FadeIn", false plays "FadeOut".</summary>
		static void ConfigureScreenFade(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				var screen = root.GetComponent<ScreenManager>();
				if (screen == null)
					continue;
				var controller = new RuntimeAnimatorController();
				controller.AddTransition("FadeIn", true, "FadeIn");
				controller.AddTransition("FadeIn", false, "FadeOut");
				screen.ScreenAnimator.runtimeAnimatorController = controller;
			}
		}
	}
}
