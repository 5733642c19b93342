/*
 * Inventory menu for choosing a card or gadget for a deck slot. The static ReplaceTo methods set
 * which list opens and whether the remove entry shows, then swap this menu in. That state is
 * static, so it has to be set before the menu activates. The display filters never hide entries;
 * they lock ones already in the current deck and, for cards, one that shares a character with the
 * main card in a given slot. Taps on real entries open a confirmation popup, and the remove entry
 * confirms null at once. OnConfirmCard and OnConfirmGadget carry the choice to subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_Deck_ObjectSelectionController : MainUI_InventoryController
{
    public UIObjectConfirmationPopUp ObjectConfirmation;    

    public event Action<UserCard> OnConfirmCard;
    public event Action<UserGadget> OnConfirmGadget;
    public Image switch_title;
    public Sprite title_card;
    public Sprite title_gadget;

    /// <summary>
    /// Can we remove a card/hyper from the deck via this selection menu?
    /// </summary>
    static bool AllowRemoveEntry = false;

    protected override void Awake()
    {
        base.Awake();

        CardInventory.SetDisplayFilter(deckDisplayFilter);
        CardInventory.OnTap_CardEntry += OnTapped_CardEntry;

        GadgetInventory.SetDisplayFilter(deckGadgetDisplayFilter);
        GadgetInventory.OnTap_GadgetEntry += OnTapped_GadgetEntry;

    }

    public static void ReplaceToGadgetSelection()
    {
        // Gadget selection always allows the remove entry, while card selection leaves it to the
        // caller.
        AllowRemoveEntry = true;
        MainUI_InventoryController.SetMenuTypeToOpen(MenuTypes.Gadget);
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection);
    }
    public static void ReplaceToCardSelection(bool allowRemove)
    {
        AllowRemoveEntry = allowRemove;
        MainUI_InventoryController.SetMenuTypeToOpen(MenuTypes.Card);
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection);
    }

    public override void OnMenuActivate()
    {
        // Set the entry visibility BEFORE the base activation, which triggers an entry refresh
        this.SetRemoveEntryVisible(AllowRemoveEntry);
        base.OnMenuActivate();
        //リストサブタイトル（カード、ギア）の差し替え
        if(MainUI_InventoryController._menuType == MenuTypes.Card)
        {
            this.switch_title.sprite = this.title_card;
        }
        else
        {
            this.switch_title.sprite = this.title_gadget;
        }
    }

    bool deckDisplayFilter(UICardEntry cardEntry)
    {
        // navCount is the single deck slot whose main card character is compared for Lock_Same: 1
        // by default, 0 when removal is allowed. With navCount 1, another card of the character in
        // slot 1 gets Lock_Same, but slot 0's character is not checked.
        int navCount = 1;
        if (AllowRemoveEntry)
        {
            navCount = 0;
        }
        
        UserDeck currentDeck = WebModelData.GetInstance.UserInfos.CurrentDeck;
        for (int i = 0; i < currentDeck.DeckCharacters.Count; i++)
        {

            if (currentDeck.DeckCharacters[i] != null)
            {
                // The exact card in any slot gets Lock_InDeck. This check comes first, so a slot
                // holding the card never also gives it Lock_Same.
                if (currentDeck.DeckCharacters[i].user_card_id == cardEntry.Card.id)
                {
                    cardEntry.SetLockMask(UICardEntry.LockMask.Lock_InDeck);
                }
                else if (navCount == i &&
                    currentDeck.DeckCharacters[i].MainCard != null &&
                    currentDeck.DeckCharacters[i].MainCard.UserCharacter.character_id == cardEntry.Card.UserCharacter.character_id)
                {
                    cardEntry.SetLockMask(UICardEntry.LockMask.Lock_Same);
                }
            }
        }
        
        return true;
    }

    bool deckGadgetDisplayFilter(UIGadgetEntry gadgetEntry)
    {
        UserDeck currentDeck = WebModelData.GetInstance.UserInfos.CurrentDeck;
        for (int i = 0; i < currentDeck.DeckCharacters.Count; i++)
        {
            if (currentDeck.DeckCharacters[i] != null)
            {
                // Each slot can hold several gadget ids. A match in any slot locks the gadget.
                for (int j = 0; j < currentDeck.DeckCharacters[i].gadget_id.Count; j++)
                {
                    if (currentDeck.DeckCharacters[i].gadget_id[j] == gadgetEntry.Gadget.id)
                    {
                        gadgetEntry.SetLockMask(UIGadgetEntry.LockMask.Lock_InDeck);
                    }
                }
            }
        }
        return true;
    }

    protected void OnTapped_CardEntry(UICardEntry cardEntry)
    {
        // A null Card marks the remove entry, which passes null to OnConfirmCard without the
        // popup.
        if (cardEntry.Card != null)
        {
            ObjectConfirmation.Open(cardEntry.Card);
        }
        else
        {
            OnConfirmEntry_Card(null);
        }
    }
    protected void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        if (gadgetEntry.Gadget != null)
        {
            ObjectConfirmation.Open(gadgetEntry.Gadget);
        }
        else
        {
            OnConfirmEntry_Gadget(null);
        }
    }

    /// <summary>
    /// Dispatches on the runtime type. Null and types other than UserCard or UserGadget are
    /// ignored.
    /// </summary>
    public void OnConfirmEntry(AEntityData_Leveled objectData)
    {
        if (objectData != null)
        {
            if (objectData is UserCard)
            {
                OnConfirmEntry_Card(objectData as UserCard);
            }
            else if (objectData is UserGadget)
            {
                OnConfirmEntry_Gadget(objectData as UserGadget);
            }
        }
    }

    void OnConfirmEntry_Card(UserCard userCard)
    {
        // Raised only when someone is subscribed, and null is passed on as is.
        if (this.OnConfirmCard != null)
        {
            this.OnConfirmCard(userCard);
        }
    }
    void OnConfirmEntry_Gadget(UserGadget userGadget)
    {
        if (this.OnConfirmGadget != null)
        {
            this.OnConfirmGadget(userGadget);
        }
    }
}
