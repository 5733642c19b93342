using UnityEngine;

/// <summary>
/// The quest category menu: the main story or the event areas, then the area list of that kind; or
/// multiplayer, from its deck selection.
/// </summary>
public class MainUI_QuestCategoryController : AUIMenuEventListener
{
	public void OnTap_MainStory()
	{
		OpenAreas(Models.MasterData_Area.AreaTypes.Main);
	}

	public void OnTap_Event()
	{
		OpenAreas(Models.MasterData_Area.AreaTypes.Event);
	}

	public void OnTap_Multiplayer()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Multi_DeckSelection);
	}

	private void OpenAreas(Models.MasterData_Area.AreaTypes type)
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType = type;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.AreaSelection);
	}
}
