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
			// The game keeps its loaded bundles in statics: a new run starts without an earlier one's.
			AssetBundleManager.UnloadAllAssetBundles();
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

		/// <summary>From TopScene to MainScene with the tutorial marked finished (or at the step given), as BundleTests does.</summary>
		/// <param name="closeLoginBonus">Taps away the day's login bonus that MainScene shows over Home (and leaves the presents menu it opens by the footer's Home button).</param>
		public static void ToMainScene(TutorialManager.TutorialSteps step = TutorialManager.TutorialSteps.Finished, bool closeLoginBonus = true)
		{
			TapToStart(step);
			Until(() => WorldManager.NextScene == "MainScene" && SceneHelper.IsSceneLoaded("MainScene"), "MainScene loads", 20000);
			EngineLoop.RunSeconds(0.5f);
			if (closeLoginBonus)
				CloseLoginBonus();
		}

		/// <summary>From TopScene through the agreement and the log-in to the tap that leaves it, with the tutorial at the step given.</summary>
		public static void TapToStart(TutorialManager.TutorialSteps step)
		{
			DialogManager dialogs = null;
			Until(() => (dialogs = Find<DialogManager>()) != null && dialogs.AgreementController.IsOpen, "the agreement dialog opens");
			dialogs.AgreementController.OnTap_YES();
			WebModelData data = WebModelData.GetInstance;
			Until(() => data.UserAccount.IsLoggedIn && data.MasterData.IsLoaded && data.UserInfos.deck.Count > 0, "logged in with master data and decks");
			PlayerPrefsHelper.SetTutorialStep((int)step);
			EngineLoop.RunSeconds(1.5f);
			Input.Tap(Vector2.zero);
		}

		static void CloseLoginBonus()
		{
			DialogLoginBonusController bonus = DialogManager.GetInstance.LoginBonusDialog;
			Models.UserLoginInfos login = WebModelData.GetInstance.UserInfos.login;
			Until(() => !login.HaveToViewLoginBonusWindow || bonus.IsOpen, "the login bonus shows");
			if (!bonus.IsOpen)
				return;
			bonus.OnTap_Button();
			UIMenuManager menus = UIMenuManager.GetInstance;
			if (WebModelData.GetInstance.UserInfos.present.total > 0)
			{
				Until(() => menus.CurrentMenu != null && menus.CurrentMenu.MenuType == UIMenuDefinitions.Menu.Present && !menus.IsBusy, "the presents menu opens");
				Find<MainUI_PortalController>().OnTap_Home();
			}
			Until(() => !login.HaveToViewLoginBonusWindow && menus.CurrentMenu != null && menus.CurrentMenu.MenuType == UIMenuDefinitions.Menu.Home && !menus.IsBusy, "the login bonus closes on Home");
		}

		/// <summary>Opens a menu as the game's buttons do and runs until it is shown.</summary>
		public static T OpenMenu<T>(UIMenuDefinitions.Menu menu) where T : AUIMenuEventListener
		{
			UIMenuManager.GetInstance.OpenMenu(menu);
			return Shown<T>(menu);
		}

		/// <summary>Runs until the menu is the current one, and answers its controller.</summary>
		public static T Shown<T>(UIMenuDefinitions.Menu menu) where T : AUIMenuEventListener
		{
			UIMenuManager menus = UIMenuManager.GetInstance;
			Until(() => menus.CurrentMenu != null && menus.CurrentMenu.MenuType == menu && !menus.IsBusy, menu + " is shown");
			return (T)menus.CurrentMenu.MenuEventListener;
		}

		public void Dispose()
		{
			Server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		}
	}
}
