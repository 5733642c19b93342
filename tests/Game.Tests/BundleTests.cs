/*
 * Drives the game from the tap on the title through the bundle download scene, then checks what
 * the asset bundle manager, downloader and asset loader hold, and the error path when one download
 * fails. Each test opens a Started session in a using block and calls TapToStart, then
 * UntilMainScene on the success paths. The static Data and Dialogs properties look up the current
 * session's objects on every read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BundleTests
	{
		static WebModelData Data
		{
			get { return WebModelData.GetInstance; }
		}

		static DialogManager Dialogs
		{
			get { return Started.Find<DialogManager>(); }
		}

		/// <summary>Start-up as in StartupTests, then the tap that loads AssetBundleScene.</summary>
		static void TapToStart(bool tutorialFinished)
		{
			// Finished starts the game as a returning player; Download_01 starts it as a first
			// run.
			Started.TapToStart(tutorialFinished ? TutorialManager.TutorialSteps.Finished : TutorialManager.TutorialSteps.Download_01);
			Started.Until(() => Started.Find<AssetBundleSceneController>() != null, "AssetBundleScene loads");
		}

		/// <summary>Runs until the scene (MainScene unless named) loads, tapping the slideshow on as the player would.</summary>
		static void UntilMainScene(string next = "MainScene")
		{
			Started.Until(() =>
			{
				// Taps the slideshow on at every poll for as long as the download scene exists, so
				// the slideshow never holds the run up.
				AssetBundleSceneController scene = Started.Find<AssetBundleSceneController>();
				if (scene != null)
					scene.ADVController.OnTap_Next();
				// Arrival needs both checks: the scene named as next and that scene loaded. The
				// limit of 20000 is given explicitly for this long wait.
				return WorldManager.NextScene == next && SceneHelper.IsSceneLoaded(next);
			}, next + " loads", 20000);
		}

		/// <summary>The plain names ("a/b") of the bundles the batch downloader's packs name, wildcards expanded.</summary>
		static List<string> PackBundles(GameServer.Server server, bool tutorial)
		{
			IEnumerable<string> names = AssetBundleBatchDownloader.BundlePack_Static.Concat(AssetBundleBatchDownloader.BundlePack_Base);
			if (tutorial)
				names = names.Concat(AssetBundleBatchDownloader.BundlePack_Tutorial);
			// Each lesson adds its teacher's default model bundle; for example, a default_model_id
			// of 3 gives "models_characters/3".
			names = names.Concat(Data.MasterData.Lessons.Lessons.Select(l => "models_characters/" + Data.MasterData.Characters.GetCharacterForCharacterID(l.teacher_id).default_model_id));
			return names.SelectMany(name => name.EndsWith("*") ? server.BundleNames.Where(b => b.StartsWith(name.TrimEnd('*'))) : new[] { name }).Distinct().ToList();
		}

		[Fact]
		public void TheBatchDownloadRegistersEveryBundleAndLeadsIntoTheFirstBattle()
		{
			using (var game = new Started())
			{
				TapToStart(false);
				Started.Until(() => Started.Find<AssetBundleSceneController>().ADVController.IsPlaying, "the first run's slideshow plays");
				UntilMainScene("BattleScene");

				Assert.True(AssetBundleManager.IsReady);
				// Sorting both sides makes the check independent of order: the manifest must list
				// exactly the server's bundles, by their URL names.
				Assert.Equal(game.Server.BundleNames.Select(AssetBundleDownloader.GetURLBundleName).OrderBy(n => n), AssetBundleManager.Manifest.GetAllAssetBundles().OrderBy(n => n));
				string[] loaded = AssetBundleManager.GetAllLoadedBundleContainers().Select(c => c.Bundle.name).ToArray();
				foreach (string bundle in PackBundles(game.Server, true))
				{
					// Static bundles must stay loaded in memory; the others only need to appear
					// among the downloaded files under their URL names.
					if (AssetBundleBatchDownloader.IsStaticBundle(bundle))
						Assert.Contains(bundle, loaded);
					else
						Assert.Contains(AssetBundleDownloader.GetURLBundleName(bundle), AssetBundleDownloader.downloadedBundles);
				}
				// Dependencies come along: the tutorial's stages need "gameplayelements", its ADV the shared ADV bundles.
				Assert.Contains("adv+_common.u3dcrypt", AssetBundleDownloader.downloadedBundles);
				Assert.Equal(TutorialManager.TutorialSteps.Battle_001, SimpleSingleton<TutorialManager>.GetInstance.CurrentStep);
				Assert.Equal(1010001, Data.CurrentQuestModel.SelectedQuest.quest_id);
			}
		}

		[Fact]
		public void AssetLoaderLoadsFromBundlesAndFallsBackOnResources()
		{
			using (var game = new Started())
			{
				TapToStart(true);
				UntilMainScene();

				// A static bundle stays loaded: its asset comes from it.
				AudioClip bgm = AssetLoader.LoadAsset<AudioClip>("Sounds/BGM/2");
				Assert.NotNull(bgm);
				// Assert.Same shows the clip is the bundle's own object, not one loaded from
				// Resources.
				Assert.Same(AssetBundleManager.GetAssetFromBundle<AudioClip>("sounds/bgm", "2"), bgm);

				// Another bundle is loaded (decrypted, with its dependency) when an asset of it is asked for.
				var model = AssetLoader.LoadAssetAsync<GameObject>("Models_Characters/1/1_HomeModel");
				Started.Until(() => model.IsDone(), "the model's bundle loads");
				Assert.Equal("1_HomeModel", model.GetAsset().name);
				string error;
				Assert.True(AssetBundleManager.IsAssetBundleLoaded("fx/_unit", out error, false));

				// No bundle holds the default banner: Resources answers a blank texture.
				Assert.Null(AssetBundleManager.GetAssetFromBundle<Texture>("textures/banners", "dummy"));
				// The bundle was just shown to lack this texture, so a non-null result can only
				// come from the Resources fallback.
				Texture banner = AssetLoader.LoadAsset<Texture>("Textures/Banners/dummy");
				Assert.NotNull(banner);
				Assert.Equal("dummy", banner.name);
			}
		}

		[Theory]
		[InlineData("asset/android/1.0.0/android")]
		[InlineData("asset/android/1.0.0/sounds+bgm.u3dcrypt")]
		public void AFailedDownloadShowsTheErrorDialogAndResets(string file)
		{
			using (var game = new Started())
			{
				// One case fails the file without an extension, the other a bundle file; both must
				// reach the same dialog.
				game.Server.FailNext(file, 500);
				TapToStart(true);
				Started.Until(() => Dialogs.OKController.IsOpen, "the error dialog opens");
				Assert.Equal(Localization.Get("ERROR_MSG_ASSET_BUNDLE_DL_ERROR"), Dialogs.OKController.Content.text);
				Dialogs.OKController.OnTap_OK();
				// The waits follow scene order: ResetScene comes first, then TopScene once the
				// game starts over.
				Started.Until(() => SceneManager.GetActiveScene().name == "ResetScene", "the game resets");
				Started.Until(() => SceneManager.GetActiveScene().name == "TopScene", "the game starts again");
				Assert.False(SceneHelper.IsSceneLoaded("MainScene"));
			}
		}
	}
}
