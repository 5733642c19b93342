using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The detail of a running or finished lesson slot: its lesson, its character and the time left;
/// once the lesson is over, the result button takes its reward and shows the result.
/// </summary>
public class MainUI_SubGame_SlotDetailController : AUIMenuEventListener
{
	public Text LessonName;
	public Text CharacterName;
	public Text LessonTime;
	public Button ResultButton;

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Refresh();
	}

	private void LateUpdate()
	{
		Refresh();
	}

	private void Refresh()
	{
		Models.UserLesson lesson = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson;
		Models.UserCharacter character = MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Find(x => x.id == lesson.user_character_id);
		LessonName.text = lesson.MasterLesson != null ? lesson.MasterLesson.lesson_name : string.Empty;
		CharacterName.text = character != null && character.Character != null ? character.Character.name : string.Empty;
		if (lesson.IsFinishLesson())
		{
			LessonTime.text = Localization.Get("SubGame_SlotDetail_Carriculum_Finish");
		}
		else
		{
			long time = lesson.RemainingTime;
			LessonTime.text = string.Format(Localization.Get("SubGame_SlotDetail_Carriculum_Running"), time / 3600, (time % 3600) / 60, time % 60);
		}
		ResultButton.gameObject.SetActive(lesson.IsFinishLesson());
	}

	public void OnTap_Result()
	{
		SimpleSingleton<SubGameManager>.GetInstance.GetReward(() => MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SubGame_Result), null);
	}
}
