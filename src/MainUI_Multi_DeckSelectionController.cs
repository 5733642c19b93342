using UnityEngine;

/// <summary>
/// The first multiplayer menu: the deck the player brings to the room (the current deck, which the
/// room reads from the player's properties), then the multiplayer quest category.
/// </summary>
public class MainUI_Multi_DeckSelectionController : MainUI_DeckController
{
	public override void OnMenuActivate()
	{
		base.OnMenuActivate();

		// Online quests take no support.
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest = true;
	}

	public void OnTap_OK()
	{
		if (BattleQuestStarter.IsSelectedDeckValid())
		{
			MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Multi_QuestCategory);
		}
		else
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_DECK_CHECK_FAILED"), null);
		}
	}
}
