/*
 * Walks the player through deck editing in the menu UI. It points at the character button and then
 * the deck edit button. Then, for the first character of the first deck, it fills up to two
 * sub-card slots with the first unlocked gadget in the selection menu. Each slot step runs only if
 * the character's level allows that many sub cards and the deck character does not already hold
 * enough gadgets. Finally it marks the step finished, shows the outro dialogs and asks the
 * tutorial manager to launch the next tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubTutorial_DeckEdit : ATutorialController
{
    #region fields

    readonly static List<TutorialDialog> Dialogs;
    readonly static List<TutorialDialog> SecondSubCardDialogs;
    readonly static List<TutorialDialog> OutroDialogs;

    #endregion
    #region method

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.DeckEdit;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        // Each UI controller is looked up with FindObjectOfType only when its step is reached, so
        // it must already exist in the scene at that moment.
        MainUI_PortalController portalController = Object.FindObjectOfType<MainUI_PortalController>();
        yield return base.DisplayTap(portalController.CharacterButton, Dialogs[0]);

        MainUI_CardMenuController cardController = Object.FindObjectOfType<MainUI_CardMenuController>();
        yield return DisplayTap(cardController.DeckEditButton.transform);

        MainUI_DeckEditionController deckEditionController = Object.FindObjectOfType<MainUI_DeckEditionController>();
        MainUI_Deck_CharacterEntry charEntry = deckEditionController.DeckEntries[0].Characters[0];
        // The user's character record supplies sub_card_num, the number of sub-card slots its
        // level allows.
        Models.UserCharacter character = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterForCharacterID(charEntry.UserDeckCharacter.MainCard.Card.character_id);

        // Example: with 0 gadgets and sub_card_num 2 this block runs, and the next check reads
        // Gadgets.Count again, so the second block also runs if the count is still at most 1; with
        // sub_card_num 1 only this block can run.
        if(deckEditionController.DeckEntries[0].Characters[0].UserDeckCharacter.Gadgets.Count == 0 && character.CharacterLevel.sub_card_num > 0)
        {
            yield return base.DisplayTap(charEntry.SubCardEntryHolders[0]);
            // Polls until the object selection menu is loaded, then until its card inventory
            // reports refreshed, before reading any gadget entries.
            while (MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection) == null)
                yield return null;

            var cardSelectionController = Object.FindObjectOfType<MainUI_Deck_ObjectSelectionController>();
            while (!cardSelectionController.CardInventory.IsRefreshed)
                yield return null;
            
            // Find returns the first entry in list order whose lockMask is 0.
            var freeEntry = cardSelectionController.GadgetInventory.gadgetEntries.Find(x => x.lockMask == 0);
            yield return base.DisplayTap(freeEntry.transform, Dialogs[1]);
            yield return base.DisplayTap(cardSelectionController.ObjectConfirmation.ConfirmButton.transform);
        }
        if (deckEditionController.DeckEntries[0].Characters[0].UserDeckCharacter.Gadgets.Count <= 1 && character.CharacterLevel.sub_card_num > 1)
        {
            yield return DisplayDialogs(SecondSubCardDialogs);
            yield return this.DisplayTap(charEntry.SubCardEntryHolders[1]);
            while (MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection) == null)
                yield return null;
            
            var cardSelectionController = Object.FindObjectOfType<MainUI_Deck_ObjectSelectionController>();
            while (!cardSelectionController.CardInventory.IsRefreshed)
                yield return null;

            var freeEntry = cardSelectionController.GadgetInventory.gadgetEntries.Find(x => x.lockMask == 0);
            yield return this.DisplayTap(freeEntry.transform);
            yield return this.DisplayTap(cardSelectionController.ObjectConfirmation.ConfirmButton.transform);
        }

        // The step is marked finished before the outro dialogs, so it counts as done even if the
        // outro does not complete.
        SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();
        yield return this.DisplayDialogs(OutroDialogs);
        SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
    }

    #endregion

    #region constructor

    /// <summary>
    /// Dialogs must keep at least two entries because items 0 and 1 are read directly.
    /// </summary>
    static SubTutorial_DeckEdit()
    {
        Dialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_deckedit_001", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            new TutorialDialog() { ContentKey = "tutorial_deckedit_002", FrameAnchor = TutorialDialog.FrameAnchors.Center }
        };
        SecondSubCardDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_deckedit_003", FrameAnchor = TutorialDialog.FrameAnchors.Center }
        };
        OutroDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog()
            {
                ContentKey = "tutorial_deckedit_004",
                FrameAnchor = TutorialDialog.FrameAnchors.Center,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            },
            new TutorialDialog()
            {
                ContentKey = "tutorial_deckedit_005",
                FrameAnchor = TutorialDialog.FrameAnchors.Center,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            }
        };
    }

    #endregion
}
