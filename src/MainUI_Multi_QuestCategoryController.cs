using UnityEngine;

/// <summary>
/// The multiplayer quest category: random matchmaking for a quest of the main story or the events,
/// or the room code input to join a friend's room.
/// </summary>
public class MainUI_Multi_QuestCategoryController : AUIMenuEventListener
{
	public void OnTap_MainStory()
	{
		MainUI_MatchmakingController.ReplaceMenu(Models.MasterData_Area.AreaTypes.Main);
	}

	public void OnTap_Event()
	{
		MainUI_MatchmakingController.ReplaceMenu(Models.MasterData_Area.AreaTypes.Event);
	}

	public void OnTap_RoomCode()
	{
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Multi_RoomCodeInput);
	}
}
