/*
 * End-to-end tests of startup: the agreement, account creation or login, master data loading,
 * maintenance, error handling, the ApiManager's response checks, and a scan of the source for
 * localization keys. AgreeToTerms and WaitForTapPrompt move a fresh game to the tap-to-start
 * screen, and the tests then read the test server's request log to see which calls were made.
 * Failures are injected on the server before the step that triggers them, and the Request helper
 * sends one API call and returns its error code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class StartupTests
	{
		static WebModelData Data
		{
			get { return WebModelData.GetInstance; }
		}

		static DialogManager Dialogs
		{
			// Resolved on each access through Started.Find, which is why callers check it for null
			// before the dialog scene has loaded.
			get { return Started.Find<DialogManager>(); }
		}

		static void AgreeToTerms(bool yes)
		{
			// The agreement dialog is opened by the startup flow, so this waits for it before
			// tapping.
			Started.Until(() => Dialogs != null && Dialogs.AgreementController.IsOpen, "the agreement dialog opens");
			if (yes)
				Dialogs.AgreementController.OnTap_YES();
			else
				Dialogs.AgreementController.OnTap_NO();
		}

		static void WaitForTapPrompt()
		{
			// Login, master data and at least one deck must all be present, and then 1.5 s more is
			// run before the tap prompt is used.
			Started.Until(() => Data.UserAccount.IsLoggedIn && Data.MasterData.IsLoaded && Data.UserInfos.deck.Count > 0, "logged in with master data and decks");
			EngineLoop.RunSeconds(1.5f);
		}

		[Fact]
		public void FirstRunCreatesTheAccountLogsInAndTapLoadsTheBundleScene()
		{
			using (var game = new Started())
			{
				Assert.True(SceneHelper.IsSceneLoaded("BaseScene"));
				Assert.True(SceneHelper.IsSceneLoaded("BaseDialogScene"));
				Assert.Equal(60, Application.targetFrameRate);

				AgreeToTerms(true);
				WaitForTapPrompt();

				// The API URL is the test server's base URL plus "api/".
				Assert.Equal(game.Server.BaseUrl + "api/", GameConfig.ApiURL);
				Assert.Equal("android/1.0.0/", GameConfig.BundleURI);
				Assert.True(Data.UserAccount.IsCreated);
				Assert.False(string.IsNullOrEmpty(Data.UserInfos.view_id));
				Assert.Equal(game.Server.MasterVersion, Data.MasterData.MasterVersion);
				Assert.NotNull(Data.MasterData.Cards.GetCardForCardId(Data.UserInfos.card[0].card_id));
				Assert.Equal(Data.UserInfos.MaxDeckCount, Data.UserInfos.deck.Count);

				Input.Tap(Vector2.zero);
				Started.Until(() => WorldManager.NextScene == "AssetBundleScene", "the tap loads AssetBundleScene");
				Assert.Contains(game.Server.RequestLog, line => line.Contains("user/create"));
			}
		}

		[Fact]
		public void SecondRunLogsInWithTheStoredAccountAndMasterData()
		{
			using (var game = new Started())
			{
				AgreeToTerms(true);
				WaitForTapPrompt();
				string viewID = Data.UserInfos.view_id;
				int requests = game.Server.RequestLog.Count;

				// A second game on the same server, run after the first, must reuse the stored
				// account and master data.
				using (new Started(game.Server, false))
				{
					WaitForTapPrompt();
					// Only the requests made after the first run are examined.
					string[] second = game.Server.RequestLog.Skip(requests).ToArray();
					Assert.DoesNotContain(second, line => line.Contains("user/create") || line.Contains("/master/"));
					Assert.Contains(second, line => line.Contains("user/login"));
					Assert.Equal(viewID, Data.UserInfos.view_id);
				}
			}
		}

		[Fact]
		public void DisagreeingResetsTheGameWithoutAnAccount()
		{
			using (var game = new Started())
			{
				AgreeToTerms(false);
				Started.Until(() => SceneManager.GetActiveScene().name == "ResetScene", "the game resets");
				Started.Until(() => SceneManager.GetActiveScene().name == "TopScene", "the game starts again");
				Assert.False(Data.UserAccount.IsCreated);
				Assert.DoesNotContain(game.Server.RequestLog, line => line.Contains("user/create"));
			}
		}

		[Fact]
		public void MigrationMarksTheServersCardsObtained()
		{
			using (var game = new Started())
			{
				// The flag is set before the agreement, so the login that follows takes the
				// migration path and then clears it.
				PlayerPrefsHelper.SetPostMigrationFlag();
				AgreeToTerms(true);
				WaitForTapPrompt();

				Assert.Contains(game.Server.RequestLog, line => line.Contains("card/list"));
				Assert.Contains(game.Server.RequestLog, line => line.Contains("challenge/info"));
				Assert.All(Data.UserInfos.card, card => Assert.True(PlayerPrefsHelper.IsCardObtained(card.Card)));
				Assert.False(PlayerPrefsHelper.IsPostMigrationFlagSet());
			}
		}

		[Fact]
		public void MaintenanceLoadsTheMaintenanceScene()
		{
			using (var game = new Started())
			{
				game.Server.Maintenance = true;
				using (new Started(game.Server, true))
					Started.Until(() => SceneManager.GetActiveScene().name == "MaintenanceScene", "the maintenance scene loads");
			}
		}

		[Fact]
		public void ABundleURLErrorOffersOnlyAReset()
		{
			using (var game = new Started())
			{
				// Making the bundle URL file fail with 500 leaves an OK dialog as the only way
				// out, and OK resets the game.
				game.Server.FailNext("/android.1.0.0.txt", 500);
				Started.Until(() => Dialogs != null && Dialogs.OKController.IsOpen, "the error dialog opens");
				Dialogs.OKController.OnTap_OK();
				Started.Until(() => SceneManager.GetActiveScene().name == "ResetScene", "the game resets");
			}
		}

		[Fact]
		public void AFailedMasterDownloadLeavesTheTapToStartWithoutAnError()
		{
			using (var game = new Started())
			{
				var errors = new List<string>();
				// Exceptions logged while the master download fails are collected; the handler is
				// removed in finally so that it does not leak into other tests.
				Action<string, string, LogType> log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
				Debug.MessageLogged += log;
				try
				{
					// Only the next master download fails; the test then checks that the tap
					// leaves the game on TopScene, with no master data and no exception logged.
					game.Server.FailNext("master/" + game.Server.MasterVersion + ".json", 500);
					AgreeToTerms(true);
					Started.Until(() => Data.UserAccount.IsLoggedIn && Data.UserInfos.deck.Count > 0, "logged in with decks");
					EngineLoop.RunSeconds(1.5f);
					Input.Tap(Vector2.zero);
					EngineLoop.RunSeconds(1.5f);
				}
				finally
				{
					Debug.MessageLogged -= log;
				}
				Assert.False(Data.MasterData.IsLoaded);
				Assert.Empty(errors);
				Assert.Equal("TopScene", SceneManager.GetActiveScene().name);
			}
		}

		/// <summary>Sends one request through ApiManager and answers its result.</summary>
		static ApiConstants.RequestErrors Request(string path)
		{
			ApiConstants.RequestErrors? result = null;
			int id = -1;
			// The listener ignores results for other requests and matches only the id that PushAPI
			// returns.
			System.Action<int, ApiConstants.RequestErrors, Hashtable> listener = (requestID, error, data) => { if (requestID == id) result = error; };
			ApiManager.GetInstance.OnApiResultEvent += listener;
			id = ApiManager.GetInstance.PushAPI(path, new Hashtable());
			// Waits until the listener has set a result, then unsubscribes before returning it.
			Started.Until(() => result.HasValue, "a result for " + path);
			ApiManager.GetInstance.OnApiResultEvent -= listener;
			return result.Value;
		}

		[Fact]
		public void ApiManagerChecksStatusTimeResultAndMasterVersion()
		{
			using (var game = new Started())
			{
				AgreeToTerms(true);
				WaitForTapPrompt();

				// A reply without the time field is reported as NO_TIME_DATA.
				game.Server.ReplyNextWithout("card/list", "ts");
				Assert.Equal(ApiConstants.RequestErrors.NO_TIME_DATA, Request("card/list"));

				// The result code 1003 is reported as LOGIN_FAILED.
				game.Server.ResultNext("card/list", 1003);
				Assert.Equal(ApiConstants.RequestErrors.LOGIN_FAILED, Request("card/list"));

				game.Server.MasterVersion = Data.MasterData.MasterVersion + 1;
				// A newer master version on the server is ignored while the tutorial is
				// unfinished.
				Assert.Equal(ApiConstants.RequestErrors.NO_ERROR, Request("card/list"));
				PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
				// Once the tutorial step is Finished, the same newer version is reported as
				// MASTER_DATA_VERSION, and the version info takes the server's value.
				Assert.Equal(ApiConstants.RequestErrors.MASTER_DATA_VERSION, Request("card/list"));
				Assert.Equal(game.Server.MasterVersion, Data.CurrentVersionInfo.MasterDataVersion);
				// The server's version is restored so later requests pass.
				game.Server.MasterVersion = Data.MasterData.MasterVersion;

				game.Server.FailNext("card/list", 500);
				ApiConstants.RequestErrors? result = null;
				int id = ApiManager.GetInstance.PushAPI("card/list", new Hashtable());
				ApiManager.GetInstance.OnApiResultEvent += (requestID, error, data) => { if (requestID == id) result = error; };
				// A 500 reply opens a retry dialog; YES sends the request again, and that retry
				// succeeds.
				Started.Until(() => Dialogs.YESNOController.IsOpen, "the retry dialog opens");
				Dialogs.YESNOController.OnTap_YES();
				Started.Until(() => result.HasValue, "the retried request's result");
				Assert.Equal(ApiConstants.RequestErrors.NO_ERROR, result.Value);
			}
		}

		[Fact]
		public void EveryKeySrcNamesHasAText()
		{
			string src = AppContext.BaseDirectory;
			// Walks up from the test binary's folder until it finds the folder that holds
			// src/Game.csproj.
			while (!File.Exists(Path.Combine(src, "src", "Game.csproj")))
				src = Path.GetDirectoryName(src);
			// The literals inside a Localization.Get(...) argument (not a prefix joined with +), and
			// those handed to it through a tutorial dialog's or a slideshow entry's key.
			var call = new Regex(@"Localization\.Get\s*\(((?>[^()]+|\((?<d>)|\)(?<-d>))*)\)");
			// A literal followed by + is only a key prefix and is skipped; interpolated literals
			// are dropped below by their $ group.
			var literal = new Regex(@"(\$?)""([^""\\]*)""(?!\s*\+)");
			// Also collects keys given as ContentKey or LocText assignments.
			var field = new Regex(@"(?:ContentKey|LocText)\s*=\s*""([^""]+)""");
			var keys = new SortedSet<string>();
			foreach (string text in Directory.GetFiles(Path.Combine(src, "src"), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText))
			{
				foreach (Match get in call.Matches(text))
					keys.UnionWith(literal.Matches(get.Groups[1].Value).Where(m => m.Groups[1].Length == 0).Select(m => m.Groups[2].Value));
				keys.UnionWith(field.Matches(text).Select(m => m.Groups[1].Value));
			}

			Assert.Contains("tutorial_battle001_intro_001", keys);
			// A key whose lookup returns the key itself is treated as having no text.
			Assert.Empty(keys.Where(key => Localization.Get(key) == key));
		}
	}
}
