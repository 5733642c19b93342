/*
 * Deck screen shown before a quest starts. On activation it puts the selected quest in the
 * background header. For offline quests with a support, it also shows the first support's first
 * character. Launching checks the quest, then the deck, and shows a localized error dialog on the
 * first failure. Online quests move to matchmaking. Solo quests play the start voice and wait for
 * the launch request, then enter the battle scene only on success. The header is cleared when the
 * menu prepares to deactivate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_DeckSelectionController : MainUI_DeckController
{
    public GameObject SupportContainer;
    public UICardEntry SupportCardEntry;

    public GameObject StartButton;

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        RefreshMenu();
    }

    public override void OnPrepareDeactivate()
    {
        base.OnPrepareDeactivate();

        SimpleSingleton<MainSceneBGController>.GetInstance.ClearQuestHeader();
    }

    void RefreshMenu()
    {
        SimpleSingleton<MainSceneBGController>.GetInstance.SetQuestHeader(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
        // The support is shown only when at least one support is selected and the quest is
        // offline.
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Count > 0 &&
            !MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest)
        {
            SupportContainer.gameObject.SetActive(true);
            // Only the first selected support and its first character are displayed.
            PlayerCharacterModel chararacter = new PlayerCharacterModel(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports[0].characters[0]);
            SupportCardEntry.Initialize(chararacter);
        }
        else
        {
            SupportContainer.gameObject.SetActive(false);
        }
    }

    public bool CheckBattleQuest()
    {
        // Shows the error dialog itself on failure, so callers only check the result.
        bool isValid = BattleQuestStarter.IsSelectedQuestValid();
        if (!isValid)
        {
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_QUEST_CHECK_FAILED"), null);
        }

        return isValid;
    }

    public void OnTap_LaunchQuest()
    {
        if (CheckBattleQuest())
        {
            // The deck is checked only after the quest check passes, so at most one error dialog
            // appears per tap.
            bool isValid = BattleQuestStarter.IsSelectedDeckValid();
            if (isValid)
            {
                if (WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest)
                {
                    // Online quests skip the voice and the local launch; matchmaking is opened to
                    // create a room for the selected quest.
                    MainUI_MatchmakingController.ReplaceMenu(MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest);
                }
                else
                {
                    // スターターボイス
                    if (WebModelData.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard != null)
                    {
                        // The start voice uses the character of the first deck slot's main card,
                        // and is skipped when that slot has no main card.
                        var cid = WebModelData.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard.Card.character_id;
                        UISoundHelper.VoicePlay(cid, UISoundHelper.VoiceType.START);
                    }

                    StartCoroutine(StartSoloQuest_IE());
                }
            }
            else
            {
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_DECK_CHECK_FAILED"), null);
            }
        }
    }

    IEnumerator StartSoloQuest_IE()
    {
        // Waits for the launch request, then enters the battle scene only if it succeeded. On
        // failure the user stays on this menu.
        yield return BattleQuestStarter.GetInstance.LaunchBattleQuest(false);
        if (BattleQuestStarter.GetInstance.IsSuccess)
        {
            BattleQuestStarter.GetInstance.GoToBattleScene();
        }

        yield break;
    }
}
