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
	}
}
