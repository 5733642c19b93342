using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lesson slots: one per lesson of the master, each showing its lesson's name and state
/// (free, running with the time left, or over). A tap on a free slot picks its lesson and opens
/// the character choice; on a running or finished one, its detail.
/// </summary>
public class MainUI_SubGame_SlotSelectionController : AUIMenuEventListener
{
	public List<Text> SlotTexts = new List<Text>();

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		if (SimpleSingleton<SubGameManager>.GetInstance.FirstInit != null)
		{
			SimpleSingleton<SubGameManager>.GetInstance.FirstInit();
		}
		Refresh();
	}

	private void LateUpdate()
	{
		Refresh();
	}

	/// <summary>
	/// The state text of the slot of that lesson, as shown.
	/// </summary>
	public string SlotText(Models.MasterData_Lesson lesson)
	{
		Models.UserLesson running = MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson.Find(x => x.lesson_id == lesson.lesson_id);
		if (running == null)
		{
			return lesson.lesson_name;
		}
		if (running.IsFinishLesson())
		{
			return lesson.lesson_name + " " + Localization.Get("SubGame_SlotDetail_Carriculum_Finish");
		}
		long time = running.RemainingTime;
		return lesson.lesson_name + " " + string.Format(Localization.Get("SubGame_SlotDetail_Carriculum_Running"), time / 3600, (time % 3600) / 60, time % 60);
	}

	private void Refresh()
	{
		List<Models.MasterData_Lesson> lessons = MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons;
		for (int i = 0; i < SlotTexts.Count; i++)
		{
			if (SlotTexts[i] != null)
			{
				SlotTexts[i].text = i < lessons.Count ? SlotText(lessons[i]) : string.Empty;
			}
		}
	}

	public void OnTap_Slot(int lessonID)
	{
		SubGameManager manager = SimpleSingleton<SubGameManager>.GetInstance;
		manager.SelectLesson(lessonID);
		if (manager.CurrentLesson.end_time == -1)
		{
			MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SubGame_CharacterSelection);
		}
		else
		{
			MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SubGame_SlotDetail);
		}
	}
}
