using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Home entry (job 16): MainScene's controller shows the day's login bonus (the first login of a
	/// server day has bonus_flg 1) once, then checks for a saved quest.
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
		public void HomeShowsItsBannerAndATapOnAModelMakesItTheLeader()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
				Started.Until(() => UIMenuManager.GetInstance.CurrentMenu != null && !UIMenuManager.GetInstance.IsBusy, "Home opens");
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
			}
		}
	}
}
