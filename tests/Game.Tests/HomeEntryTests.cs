using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Home entry (job 16): MainScene's controller opens Home, shows the day's login bonus (the first
	/// login of a server day has bonus_flg 1) once over it, then checks for a saved quest.
	/// </summary>
	public class HomeEntryTests
	{
		[Fact]
		public void EnteringMainSceneShowsTheLoginBonusOnce()
		{
			using (var game = new Started())
			{
				Started.ToMainScene(closeLoginBonus: false);
				DialogLoginBonusController bonus = DialogManager.GetInstance.LoginBonusDialog;
				Started.Until(() => bonus.IsOpen, "the login bonus shows");
				bonus.OnTap_Button();
				Started.Until(() => !WebModelData.GetInstance.UserInfos.login.HaveToViewLoginBonusWindow, "the bonus is marked seen");
				Assert.False(bonus.IsOpen);

				// Back to MainScene (as after a battle): no second bonus.
				MainSceneController first = Object.FindObjectOfType<MainSceneController>();
				WorldManager.LoadLevel("MainScene");
				Started.Until(() => Object.FindObjectOfType<MainSceneController>() != first && WorldManager.GetInstance.IsReady, "MainScene loads again", 20000);
				Assert.False(EngineLoop.RunUntil(() => bonus.IsOpen, 300));
			}
		}

		[Fact]
		public void ALoginGetsItsDayBonusAndTenDaysLaterTheCampaignAndComebackBonuses()
		{
			using (var game = new Started())
			{
				Started.ToMainScene(closeLoginBonus: false);
				DialogLoginBonusController bonus = DialogManager.GetInstance.LoginBonusDialog;
				UserInfos user = WebModelData.GetInstance.UserInfos;
				Started.Until(() => bonus.IsOpen, "the login bonus shows");
				// Day 1: the normal window, its bonus given.
				LoginBonusNomalContainer total = bonus.GetComponentsInChildren<LoginBonusNomalContainer>(true)[0];
				Assert.Equal("Day 1", total.CountText.text);
				Assert.Equal("Short lesson x1", total.RewardText.text);
				Assert.Equal(1, user.GetItemCount(Models.MasterData_Item.Items.SubGame_Short));
				bonus.OnTap_Button();

				// The debug page's offset moves the last login ten days back; the game starts again.
				Player.Program.Hold(new Vector2(60f, 700f), 1f);
				GUIRecord.Press("NEXT", 0);
				EngineLoop.Step();
				GUIRecord.Press("NEXT", 0);
				EngineLoop.Step();
				for (int i = 0; i < 10; i++)
				{
					GUIRecord.Press("+", 2);
					EngineLoop.Step();
				}
				GUIRecord.Press("SET", 2);
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/debug/login_info -> 200")), "debug/login_info is answered");
				ResetSceneController.ResetGame();
				Started.Until(() => SceneHelper.IsSceneLoaded("TopScene") && WebModelData.GetInstance.UserAccount.IsLoggedIn && WebModelData.GetInstance.MasterData.IsLoaded, "logged in again", 20000);
				EngineLoop.RunSeconds(2f);
				Input.Tap(Vector2.zero);
				bonus = null;
				Started.Until(() => (bonus = DialogManager.GetInstance.LoginBonusDialog) != null && bonus.IsOpen, "the next login's bonus shows", 20000);

				// The campaign's bonus of day 2, then the comeback of rank 1 (seven days away or more).
				user = WebModelData.GetInstance.UserInfos;
				LoginBonusCampaignContainer campaign = bonus.GetComponentInChildren<LoginBonusCampaignContainer>(true);
				Assert.Equal("Medium lesson x2", campaign.RewardText.text);
				Assert.Equal(2, user.GetItemCount(Models.MasterData_Item.Items.SubGame_Medium));
				bonus.OnTap_Button();
				// Each window shows only its own contents.
				LoginBonusComebackContainer comeback = bonus.GetComponentInChildren<LoginBonusComebackContainer>(true);
				Assert.True(comeback.gameObject.activeInHierarchy);
				Assert.False(campaign.gameObject.activeInHierarchy);
				Assert.Equal("1", comeback.RankText.text);
				Assert.Equal("Long lesson x1", comeback.RewardText.text);
				Assert.Equal(1, user.GetItemCount(Models.MasterData_Item.Items.SubGame_Long));
				bonus.OnTap_Button();
				total = bonus.GetComponentsInChildren<LoginBonusNomalContainer>(true)[0];
				Assert.Equal("Day 2", total.CountText.text);
				Assert.True(total.gameObject.activeInHierarchy);
				Assert.False(comeback.gameObject.activeInHierarchy);
			}
		}

		[Fact]
		public void MainSceneOpensOnHomeAndTheFootersHomeButtonBringsItBack()
		{
			using (var game = new Started())
			{
				// The login bonus and the presents menu its close opens lie over Home.
				Started.ToMainScene(closeLoginBonus: false);
				UIMenuManager menus = UIMenuManager.GetInstance;
				Started.Shown<AUIMenuEventListener>(UIMenuDefinitions.Menu.Home);
				DialogManager.GetInstance.LoginBonusDialog.OnTap_Button();
				Started.Shown<MainUI_PresentController>(UIMenuDefinitions.Menu.Present);

				MainUI_PortalController footer = Started.Find<MainUI_PortalController>();
				footer.OnTap_Home();
				Started.Shown<AUIMenuEventListener>(UIMenuDefinitions.Menu.Home);
				footer.OnTap_Quest();
				Started.Shown<MainUI_QuestCategoryController>(UIMenuDefinitions.Menu.QuestCategory);
				footer.OnTap_Home();
				Started.Shown<AUIMenuEventListener>(UIMenuDefinitions.Menu.Home);
				Assert.Single(menus.CurrentMenuHistory);
				Assert.False(menus.IsMenuOpen(UIMenuDefinitions.Menu.QuestCategory));
			}
		}

		[Fact]
		public void HomeShowsItsBannerAndATapOnAModelMakesItTheLeader()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var banners = Object.FindObjectOfType<MainUI_HomeBannerController>();
				Started.Until(() => banners.ScrollRect.ViewGrid.GetComponentInChildren<UnityEngine.UI.RawImage>()?.texture != null, "the banner's picture arrives");

				// The deck's three models stand in a ring 5 m ahead, the first in front; the second
				// (Bran), ahead on the left, is tapped and turns to the front.
				Home3DController home = Home3DController.Instance;
				Started.Until(() => home.ModelRoot.GetComponentsInChildren<ModelInfos>().Length == 3 && !DialogManager.HasAnyDialogOpen(), "the models load");
				Input.Tap(new Vector2(520f, 375f));
				EngineLoop.RunSeconds(1f);
				Assert.Equal(240f, home.ModelRoot.localRotation.eulerAngles.y, 1);

				banners.OnTap_Banner();
				Started.Until(() => UIMenuManager.GetInstance.CurrentMenu.MenuType == UIMenuDefinitions.Menu.Gasha, "the banner's gacha opens");

				// A banner the server does not have (404) ends its download, so a later ask starts another.
				string missing = game.Server.BaseUrl + "image/banner/missing.jpg";
				Texture2D none;
				Assert.False(BannerManager.GetInstance.GetTextureForURL(missing, out none));
				Started.Until(() => !BannerManager.GetInstance.IsDownloading(missing), "the failed download ends");
			}
		}
	}
}
