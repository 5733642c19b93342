using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user status menu: the player's name, level, id and title, with the buttons that change the
/// name (the UserNameChange menu) and the title (the title window); both show the new one when done.
/// </summary>
public class MainUI_UserStatusController : AUIMenuEventListener
{
	public Text NameText;
	public Text LevelText;
	public Text IDText;
	public Text TitleText;
	public MainUI_ChangeUserTitleWindow TitleWindow;

	public override Coroutine Initialize()
	{
		TitleWindow.gameObject.SetActive(false);
		return null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Refresh();
	}

	public void Refresh()
	{
		UserInfos user = MonoSingleton<WebModelData>.GetInstance.UserInfos;
		NameText.text = user.nickname;
		LevelText.text = user.level.ToString();
		IDText.text = user.view_id;
		TitleText.text = GetTitle(user);
	}

	/// <summary>
	/// The title's words (first achievement, conjunction, last achievement) joined by spaces; an
	/// id 0 is no word.
	/// </summary>
	public static string GetTitle(UserInfos user)
	{
		MasterDataContainer master = MonoSingleton<WebModelData>.GetInstance.MasterData;
		var words = new System.Collections.Generic.List<string>();
		for (int i = 0; user.title != null && i < user.title.Count && i < 3; i++)
		{
			var word = new AchievementModel();
			word.Reset(user.title[i], i == 1 ? AchievementModel.AchievementType.Conjunction : AchievementModel.AchievementType.Achievement);
			if (word.id != 0)
			{
				words.Add(word.achievement);
			}
		}
		return string.Join(" ", words);
	}

	public void OnTap_ChangeName()
	{
		MainUI_UserNameChangeController.OpenNameChangeWindow(Refresh, true);
	}

	public void OnTap_ChangeTitle()
	{
		TitleWindow.Open(Refresh);
	}
}
