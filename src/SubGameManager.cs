using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lesson sub-game: the lesson being set up or watched (CurrentLesson, one per lesson_id, the
/// user's row while it runs), the events the lesson menus listen to, and the server calls:
/// lesson/start {lesson_id, user_character_id, lesson_time_id} and lesson/reward {lesson_id},
/// both answering the user's "lesson" rows; lesson/reward also answers the trained "character"
/// row and the "exp" it gained.
/// </summary>
public class SubGameManager : SimpleSingleton<SubGameManager>
{
	public const string API_LessonStart = "lesson/start";
	public const string API_LessonReward = "lesson/reward";

	private Models.UserLesson currentLesson = new Models.UserLesson();

	/// <summary>
	/// Never null: a new lesson has no character, time nor end time (-1).
	/// </summary>
	public Models.UserLesson CurrentLesson
	{
		get { return currentLesson; }
		set { currentLesson = value ?? new Models.UserLesson(); }
	}

	/// <summary>
	/// Experience the last reward gave, -1 before any.
	/// </summary>
	public int LastRewardExp { get; private set; } = -1;

	/// <summary>
	/// The user character the last reward went to, -1 before any.
	/// </summary>
	public int LastRewardCharacterID { get; private set; } = -1;

	/// <summary>
	/// Set by the lesson panel: closes the lesson menus and reopens the slot list.
	/// </summary>
	public Action ReturnSlotSelectionForce;

	/// <summary>
	/// Set by the lesson panel: called when the sub-game is entered from elsewhere.
	/// </summary>
	public Action FirstInit;

	private event Action onChangeCarriclum;
	private event Action onChangeCharacter;
	private event Action onUseItem;
	private event Action onRefreshAll;

	private int currentRequestID = -1;
	private bool waiting;
	private ApiConstants.RequestErrors lastError;
	private Hashtable lastData;

	public void AddEvent_ChangeCarriclum(Action action) { onChangeCarriclum += action; }
	public void AddEvent_ChangeCharacter(Action action) { onChangeCharacter += action; }
	public void AddEvent_UseItem(Action action) { onUseItem += action; }
	public void AddEvent_RefreshAll(Action action) { onRefreshAll += action; }

	public void CallEvent_ChangeCarriclum() { if (onChangeCarriclum != null) onChangeCarriclum(); }
	public void CallEvent_ChangeCharacter() { if (onChangeCharacter != null) onChangeCharacter(); }
	public void CallEvent_UseItem() { if (onUseItem != null) onUseItem(); }
	public void CallEvent_RefreshAll() { if (onRefreshAll != null) onRefreshAll(); }

	/// <summary>
	/// Makes the lesson of that id current: the user's running or finished row, else a new one.
	/// </summary>
	public void SelectLesson(int lessonID)
	{
		Models.UserLesson running = MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson.Find(x => x.lesson_id == lessonID);
		CurrentLesson = running ?? new Models.UserLesson { lesson_id = lessonID };
		CallEvent_RefreshAll();
	}

	/// <summary>
	/// Sets the lesson time of the current lesson (its lesson_id follows the time's lesson).
	/// </summary>
	public void SelectLessonTime(int lessonTimeID)
	{
		Models.MasterData_LessonTime time = MonoSingleton<WebModelData>.GetInstance.MasterData.LessonTimes.GetLessonTimeForLessonTimeID(lessonTimeID);
		if (time == null)
		{
			return;
		}
		CurrentLesson.lesson_time_id = lessonTimeID;
		CurrentLesson.lesson_id = time.lesson_id;
		CallEvent_ChangeCarriclum();
	}

	/// <summary>
	/// Starts the current lesson with its character and time; ng when either is missing or the
	/// server refuses.
	/// </summary>
	public void LessonStart(Action ok, Action ng)
	{
		Models.UserLesson lesson = CurrentLesson;
		if (lesson.user_character_id == -1 || lesson.lesson_time_id == -1)
		{
			if (ng != null) ng();
			return;
		}
		Hashtable param = new Hashtable();
		param.Add("lesson_id", lesson.lesson_id);
		param.Add("user_character_id", lesson.user_character_id);
		param.Add("lesson_time_id", lesson.lesson_time_id);
		StartCoroutine(Request_IE(API_LessonStart, param, data =>
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.ReplaceLessonsFromHashtable(data);
			SelectLesson(lesson.lesson_id);
		}, ok, ng));
	}

	/// <summary>
	/// The countdown reached 0 on this device: the lesson counts as finished here, the reward is
	/// the server's.
	/// </summary>
	public void LessonFinish_Local(Models.UserLesson lesson)
	{
		if (lesson == null || lesson.end_time <= 0)
		{
			return;
		}
		long now = ApiManager.GetCurrentServerTimeStamp();
		if (lesson.end_time > now)
		{
			lesson.end_time = now;
		}
	}

	/// <summary>
	/// Takes the reward of the current, finished lesson: the character's experience; the slot is
	/// free again.
	/// </summary>
	public void GetReward(Action ok, Action ng)
	{
		Models.UserLesson lesson = CurrentLesson;
		if (!lesson.IsFinishLesson())
		{
			if (ng != null) ng();
			return;
		}
		Hashtable param = new Hashtable();
		param.Add("lesson_id", lesson.lesson_id);
		StartCoroutine(Request_IE(API_LessonReward, param, data =>
		{
			UserInfos user = MonoSingleton<WebModelData>.GetInstance.UserInfos;
			Hashtable character = data["character"] as Hashtable;
			if (character != null)
			{
				int id = Convert.ToInt32(character["id"]);
				Models.UserCharacter owned = user.character.Find(x => x.id == id);
				if (owned != null)
				{
					owned.LoadData(character);
				}
			}
			LastRewardExp = data.ContainsKey("exp") ? Convert.ToInt32(data["exp"]) : 0;
			LastRewardCharacterID = lesson.user_character_id;
			user.ReplaceLessonsFromHashtable(data);
			SelectLesson(lesson.lesson_id);
		}, ok, ng));
	}

	private IEnumerator Request_IE(string api, Hashtable param, Action<Hashtable> apply, Action ok, Action ng)
	{
		while (waiting)
		{
			yield return null;
		}
		waiting = true;
		ApiManager manager = MonoSingleton<ApiManager>.GetInstance;
		manager.OnApiResultEvent += OnApiResult;
		DialogManager.OpenDialog_LoadingIcon();
		currentRequestID = manager.PushAPI(api, param);
		while (waiting)
		{
			yield return null;
		}
		DialogManager.CloseDialog_LoadingIcon();
		manager.OnApiResultEvent -= OnApiResult;
		if (lastError == ApiConstants.RequestErrors.OK && lastData != null)
		{
			apply(lastData);
			if (ok != null) ok();
		}
		else if (ng != null)
		{
			ng();
		}
	}

	private void OnApiResult(int requestID, ApiConstants.RequestErrors error, Hashtable data)
	{
		if (requestID != currentRequestID)
		{
			return;
		}
		lastError = error;
		lastData = data;
		waiting = false;
	}
}
