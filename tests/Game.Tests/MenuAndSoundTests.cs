/*
 * Tests for the menu manager's history, the back key, the preloaded menu hub's scale tween, BGM
 * volume and stored prefs, and character voice lines. Most tests start from BaseSceneLoaded, which
 * makes a fresh player, registers the Player's scene table, loads BaseScene and runs five frames
 * before reaching the managers' singletons. The rest reach MainScene through Started. Each wait is
 * a Started.Until condition with a description.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

namespace Game.Tests
{
	public class MenuAndSoundTests
	{
		/// <summary>A fresh player with the Player's scene table and BaseScene's managers loaded.</summary>
		static void BaseSceneLoaded()
		{
			Fresh.Player();
			Player.SceneTable.Register();
			SceneManager.LoadScene("BaseScene");
			EngineLoop.RunFrames(5);
		}

		/// <summary>
		/// Dereferences CurrentMenu without a null check, so it is read only while a menu is open.
		/// </summary>
		static Menu Current
		{
			get { return UIMenuManager.GetInstance.CurrentMenu.MenuType; }
		}

		[Fact]
		public void OpenReplaceAndBackKeepTheMenuHistory()
		{
			BaseSceneLoaded();
			UIMenuManager menus = UIMenuManager.GetInstance;

			menus.OpenMenu(Menu.Collections);
			Started.Until(() => menus.CurrentMenu != null && !menus.IsBusy, "Collections opens");
			Assert.True(SceneHelper.IsSceneLoaded("MainUI_CollectionsScene"));
			// A history of one entry cannot go back.
			Assert.False(menus.CanGoBack());

			menus.ReplaceMenu(Menu.UserStatus);
			Started.Until(() => Current == Menu.UserStatus && !menus.IsBusy, "UserStatus replaces it");
			// ReplaceMenu keeps the replaced menu in the history: Collections then UserStatus
			// gives a count of 2.
			Assert.Equal(2, menus.CurrentMenuHistory.Count);
			Assert.True(menus.CanGoBack());

			menus.Back();
			Started.Until(() => Current == Menu.Collections && !menus.IsBusy, "Back returns to Collections");
			Assert.Single(menus.CurrentMenuHistory);
			// Back pops UserStatus and leaves one entry; the popped menu stays loaded but
			// inactive.
			Assert.False(menus.GetLoadedUIMenu(Menu.UserStatus).IsMenuActive);

			menus.CloseCurrentMenu();
			Started.Until(() => menus.CurrentMenu == null && !menus.IsBusy, "the last menu closes");
		}

		[Fact]
		public void TheBackKeyGoesToTheTopDialog()
		{
			BaseSceneLoaded();
			PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
			SceneManager.LoadScene("BaseDialogScene", LoadSceneMode.Additive);
			EngineLoop.RunFrames(5);
			bool no = false;
			// Only the last callback records anything; the Escape press below must call it, and
			// the check after it shows that no menu was opened either.
			DialogManager.OpenDialog_YESNO("Quit?", null, () => no = true);
			EngineLoop.RunFrames(2);

			Input.PressKey(KeyCode.Escape);
			EngineLoop.Step();
			Assert.True(no);
			Started.Until(() => !DialogManager.HasAnyDialogOpen(), "the dialog closes");
			Assert.Null(UIMenuManager.GetInstance.CurrentMenu);
		}

		[Fact]
		public void MainScenePreloadsTheMenuHubWhichOpensWithItsTween()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				UIMenuManager menus = UIMenuManager.GetInstance;
				UIMenu hub = menus.GetLoadedUIMenu(Menu.Menu);
				Assert.NotNull(hub);
				Assert.False(hub.IsMenuActive);

				// Its Scale transition grows it from nothing over ATweenTransition.Duration.
				menus.OpenMenu(Menu.Menu);
				EngineLoop.RunFrames(3);
				// Three frames into the tween the scale is strictly between 0.01 and 0.99; once
				// the manager is no longer busy it is exactly 1.
				Assert.InRange(hub.transform.localScale.x, 0.01f, 0.99f);
				Started.Until(() => menus.CurrentMenu == hub && !menus.IsBusy, "the hub is shown");
				Assert.Equal(1f, hub.transform.localScale.x);
			}
		}

		[Fact]
		public void TheMenuHubOpensTheOptionsWhereTheMusicIsTurnedOff()
		{
			BaseSceneLoaded();
			SceneManager.LoadScene("BaseDialogScene", LoadSceneMode.Additive);
			UIMenuManager menus = UIMenuManager.GetInstance;
			menus.OpenMenu(Menu.Menu);
			Started.Until(() => menus.CurrentMenu != null && !menus.IsBusy, "the Menu hub opens");

			((MainUI_MenuController)menus.CurrentMenu.MenuEventListener).OnTap_Option();
			DialodOptionController options = DialogManager.GetInstance.OptionController;
			Assert.True(options.IsOpen);
			// The BGM's buttons come first: its on button (the music plays) turns it off.
			options.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "button_on").onClick.Invoke();
			Assert.Equal(0f, SoundManager.GetInstance.BGMVolume);
			// The volume of 0 is both applied to the manager and stored in the prefs.
			Assert.Equal(0f, PlayerPrefsHelper.GetBGMVolume());
		}

		[Fact]
		public void BgmPlaysAtTheStoredVolumeAndAVolumeChangeIsKept()
		{
			Fresh.Player();
			// Stored before BaseScene loads; the source's volume of 0.25 after PlayBGM shows the
			// stored value is used.
			PlayerPrefsHelper.SetBGMVolume(0.25f);
			Player.SceneTable.Register();
			SceneManager.LoadScene("BaseScene");
			EngineLoop.RunFrames(5);

			SoundManager.PlayBGM("2");
			Assert.True(SoundManager.PlayingBGMNameCheck("2"));
			Assert.Equal(0.25f, SoundManager.GetInstance.BGMAudioSource.volume);
			Assert.True(SoundManager.GetInstance.BGMAudioSource.isPlaying);

			// Setting the property changes the source's volume and the stored value together.
			SoundManager.GetInstance.BGMVolume = 0.5f;
			Assert.Equal(0.5f, SoundManager.GetInstance.BGMAudioSource.volume);
			Assert.Equal(0.5f, PlayerPrefsHelper.GetBGMVolume());
		}

		/// <summary>The clips the voice sources were last given (a source keeps its clip after it ends).</summary>
		static string[] VoiceClips()
		{
			// Includes inactive sources and skips any that never had a clip.
			return SoundManager.GetInstance.GetComponentsInChildren<AudioSource>(true).Where(source => source.clip != null).Select(source => source.clip.name).ToArray();
		}

		[Fact]
		public void TheLoginBonusAndATappedHomeModelSayTheirCharactersLines()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				int leader = WebModelData.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard.Card.character_id;
				// The login bonus line is "u_", the leader's character id, then "03"; an id of 12
				// gives "u_1203".
				Assert.Contains("u_" + leader + "03", VoiceClips());

				// More than one child is needed so that GetChild(1) below exists.
				Started.Until(() => Home3DController.Instance != null && Home3DController.Instance.ModelRoot.childCount > 1, "the home models load");
				Transform place = Home3DController.Instance.ModelRoot.GetChild(1);
				Home3DController.Instance.ChangeLeader(place.gameObject);
				// The model's name minus its "HomeModel_" prefix is the character id; any one of
				// the three home lines, 05 to 07, satisfies the wait.
				string character = place.name.Substring("HomeModel_".Length);
				string[] homeLines = { "u_" + character + "05", "u_" + character + "06", "u_" + character + "07" };
				Started.Until(() => VoiceClips().Intersect(homeLines).Any(), "a home line of the tapped character plays");
			}
		}
	}
}
