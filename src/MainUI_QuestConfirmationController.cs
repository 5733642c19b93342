/*
 * Shows the confirmation screen for the quest already chosen in WebModelData's CurrentQuestModel.
 * Each time TargetMenu activates, it sets the chapter header, shows the solo and multi buttons
 * that the quest's multi type allows, and fills the main and sub mission entries. Both tap
 * handlers clear the header, record whether the quest is played online, and replace the menu. Solo
 * goes to support selection; online first clears the selected supports and goes to deck selection.
 * SelectedQuest and SelectedChapter must be set before this menu activates.
 */
using System.Collections.Generic;
using UnityEngine;
using Models;

public class MainUI_QuestConfirmationController : MonoBehaviour
{
	public UIMenu TargetMenu;
	public GameObject SoloButton;
	public GameObject MultiButton;
	public UIQuestMissionEntry MainMissionEntry;
	public List<UIQuestSubMissionEntry> SubMissionEntries = new List<UIQuestSubMissionEntry>();

	protected void Awake()
	{
		// RefreshMenu runs on every activation, so the screen always reflects whichever quest is
		// selected at that moment.
		TargetMenu.OnActivateAction += RefreshMenu;
	}

	private void RefreshButtons()
	{
		// A multi type outside these three cases leaves both buttons in whatever state they were
		// last set to.
		switch (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.MultiType)
		{
			case MasterData_Quest.MultiTypes.ALL:
				SoloButton.SetActive(true);
				MultiButton.SetActive(true);
				break;
			case MasterData_Quest.MultiTypes.SoloOnly:
				SoloButton.SetActive(true);
				MultiButton.SetActive(false);
				break;
			case MasterData_Quest.MultiTypes.MultiOnly:
				SoloButton.SetActive(false);
				MultiButton.SetActive(true);
				break;
		}
	}

	private void RefreshMenu()
	{
		SimpleSingleton<MainSceneBGController>.GetInstance.SetChapterHeader(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter);
		RefreshButtons();
		MainMissionEntry.Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestMission);
		// Sub-mission slots are a fixed list set in the inspector. Slot i shows the quest's i-th
		// sub-mission when one exists and is hidden otherwise. For example, three slots and two
		// sub-missions show slots 0 and 1 and hide slot 2; a null sub-mission list hides every
		// slot.
		for (int i = 0; i < SubMissionEntries.Count; i++)
		{
			if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestSubMissions != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestSubMissions.Count > i)
			{
				SubMissionEntries[i].Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestSubMissions[i]);
				SubMissionEntries[i].gameObject.SetActive(true);
			}
			else
			{
				SubMissionEntries[i].gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Solo.
    /// </summary>
	public void OnTap_Solo()
	{
		SimpleSingleton<MainSceneBGController>.GetInstance.ClearChapterHeader();
		// The solo path leaves SelectedSupports as it is, because the next screen is where
		// supports are picked.
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest = false;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SupportSelection);
	}

    /// <summary>
    /// Online.
    /// </summary>
	public void OnTap_Online()
	{
		SimpleSingleton<MainSceneBGController>.GetInstance.ClearChapterHeader();
        //オンラインでフレンドを選択する
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest = true;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.DeckSelection);
	}
}
