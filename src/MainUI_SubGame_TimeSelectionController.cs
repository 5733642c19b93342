using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The times the current lesson can be taken for; a tap picks one (the lesson panel then shows
/// it and its start button starts the lesson).
/// </summary>
public class MainUI_SubGame_TimeSelectionController : AUIMenuEventListener
{
	public List<Text> TimeTexts = new List<Text>();

	public List<Models.MasterData_LessonTime> Times { get; private set; } = new List<Models.MasterData_LessonTime>();

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Models.MasterData_Lesson lesson = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.MasterLesson;
		Times = lesson == null ? new List<Models.MasterData_LessonTime>() : new List<Models.MasterData_LessonTime>(lesson.LessonTimes);
		for (int i = 0; i < TimeTexts.Count; i++)
		{
			TimeTexts[i].text = i < Times.Count ? string.Format(Localization.Get("SubGame_SlotDetail_Carriculum_Ready"), Times[i].lesson_time) : string.Empty;
		}
	}

	public void OnTap_Time(int index)
	{
		if (index >= 0 && index < Times.Count)
		{
			SimpleSingleton<SubGameManager>.GetInstance.SelectLessonTime(Times[index].lesson_time_id);
		}
	}
}
