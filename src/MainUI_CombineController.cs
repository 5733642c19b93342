/*
 * Drives the combine screen for one base card or gadget, held in WebModelData.CurrentCombineBase,
 * using the selected-material lists owned by the separately loaded material selection menu. Each
 * refresh fills the material slots, the price and the confirm button, and shows a simulated level,
 * EXP and stat result. Confirming calls the API controller, plays the result animation and opens
 * the updated object's details. It then either keeps combining on the updated object or goes back
 * once that object is at max level. SelectionController is set only by the coroutine that
 * Initialize starts, and most methods here read it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_CombineController : AUIMenuEventListener
{
    /// <summary>
    /// Values start at 1, so the API controller's reset value of 0 matches no member.
    /// </summary>
    public enum CombineSuccessTypes
    {
        Normal = 1,
        BonusLv1,
        BonusLv2,
    }

    /// <summary>
    /// Serializable so each stat's widgets can be wired in the inspector; any of them may be left
    /// null, and RefreshParameterDisplay checks each one before use.
    /// </summary>
    [System.Serializable]
    public struct ValueHolder
    {
        public Text NewValue;
        public Text AddValue;
        public Text AddValueStatic;
        public Image Arrow;
    }



    public Color LevelTextColorDefault = Color.white;
    public Color LevelTextColorUp = Color.cyan;
    public Color CanPayPrice = Color.white;
    public Color CanNotPayPrice = Color.red;

    public Text Price;
    public Text PriceStatic;
    public Text ExpGain;
    public Button ConfirmButton;
    public RawImage BustImage;
    public Text ResultLevelText;

    public UIGauge CurrentEXPGauge;
    public UIGauge AfterEXPGauge;
    public Text ExpForNextLevel;

    public GameObject ExpContainer;
    public GameObject MaxLevelContainer;
    public GameObject LuckContainer;
    public GameObject CardNameContainer;
    public GameObject GadgetNameContainer;

    public Text CardName;
    public Text GadgetName;

    public UIObjectDetails CardDetails;
    public UIObjectDetails SimulationCardDetails;

    public ValueHolder ValueHolder_HP = new ValueHolder();
    public ValueHolder ValueHolder_SP = new ValueHolder();
    public ValueHolder ValueHolder_ATK = new ValueHolder();
    public ValueHolder ValueHolder_DEF = new ValueHolder();
    public ValueHolder ValueHolder_LUCK = new ValueHolder();

    public MainUI_Combine_APIController APIController;

    public List<UICardCombineMaterialEntry> Materials = new List<UICardCombineMaterialEntry>();
    private MainUI_Combine_MaterialSelectionController SelectionController;



    public override Coroutine Initialize()
    {
        for (int i = 0; i < Materials.Count; ++i)
        {
            // Every slot gets the same handler, so tapping any slot, filled or empty, leads to the
            // material selection menu.
            Materials[i].OnTapped += OnTap_MaterialEntry;
        }

        return StartCoroutine(LoadMaterialSelection_IE());
    }

    private IEnumerator LoadMaterialSelection_IE()
    {
        // The material selection menu is loaded here, not opened, so its controller and its
        // selected lists exist before this screen refreshes.
        yield return UIMenuManager.GetInstance.LoadUIMenu(UIMenuDefinitions.Menu.Combine_MaterialSelection);
        UIMenu menu = UIMenuManager.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Combine_MaterialSelection);
        SelectionController = menu.MenuEventListener as MainUI_Combine_MaterialSelectionController;

        {
            // Both bust bundles are loaded up front so that RefreshBase can later load either a
            // card bust or a gadget bust from them.
            AssetBundleLoadBundleOperation op = AssetLoader.LoadBundleAsync("Textures/CardBusts");
            yield return op;
        }

        {
            AssetBundleLoadBundleOperation op = AssetLoader.LoadBundleAsync("Textures/GadgetBusts");
            yield return op;
        }

        yield break;
    }



    /// <summary>
    /// Counts entries, not stone quantities: one stone entry with SelectedCount 5 adds 1.
    /// </summary>
    private int SelectedObjectCount { get { return SelectionController.SelectedCards.Count + SelectionController.SelectedGadgets.Count + SelectionController.SelectedStones.Count; } }

    private void RefreshBase()
    {
        // With no base set, only the details are cleared; the slots, price and simulation keep
        // whatever they last showed.
        if (WebModelData.GetInstance.CurrentCombineBase != null)
        {
            if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                UserCard userCard = WebModelData.GetInstance.CurrentCombineBase as UserCard;
                // The details view is pointed at the card name label before it is initialized, so
                // the name goes into the container that is made visible below.
                CardDetails.Name = CardName;
                CardDetails.Initialize(userCard);
                AssetLoader.LoadToRawImage(BustImage, userCard.Card.BustPath);

                GadgetNameContainer.SetActiveSafe(false);
                CardNameContainer.SetActiveSafe(true);
            }
            else if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
            {
                UserGadget userGadget = WebModelData.GetInstance.CurrentCombineBase as UserGadget;
                CardDetails.Name = GadgetName;
                CardDetails.Initialize(userGadget);
                AssetLoader.LoadToRawImage(BustImage, userGadget.Gadget.BustPath);

                GadgetNameContainer.SetActiveSafe(true);
                CardNameContainer.SetActiveSafe(false);
            }

            // ExpContainer and MaxLevelContainer are driven by the same flag, so exactly one of
            // them is visible.
            CurrentEXPGauge.SetValue(WebModelData.GetInstance.CurrentCombineBase.ExpRatio);
            ExpContainer.SetActiveSafe(!WebModelData.GetInstance.CurrentCombineBase.IsMaxLevel);
            MaxLevelContainer.SetActiveSafe(WebModelData.GetInstance.CurrentCombineBase.IsMaxLevel);

            RefreshMaterialEntries();
        }
        else
        {
            CardDetails.Clear();
        }
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        RefreshBase();

        // Subscribed on activation and removed on deactivation, so the status handlers run only
        // while this screen is active.
        DialogManager.GetInstance.CardDetailController.OnChangeStatus += onChangeCardStatus;
        DialogManager.GetInstance.GadgetDetailController.OnChangeStatus += onChangeGadgetStatus;
    }

    public override void OnMenuDeactivate()
    {
        // Unsubscribing is skipped when no DialogManager instance exists.
        if (ASingleton<DialogManager>.HasInstance())
        {
            DialogManager.GetInstance.CardDetailController.OnChangeStatus -= onChangeCardStatus;
            DialogManager.GetInstance.GadgetDetailController.OnChangeStatus -= onChangeGadgetStatus;
        }
        base.OnMenuDeactivate();
    }

    private void onChangeCardStatus(UICardEntry cardEntry)
    {
        // Only a change that leaves the card marked favorite matters, and such a card is dropped
        // from the selected materials. Find returns null when the card was not selected, and the
        // selection controller's return value decides whether the slots need a refresh.
        if (cardEntry != null && cardEntry.Card.IsFavorite)
        {
            UICardEntry entry = SelectionController.SelectedCards.Find(x => x.Card.id == cardEntry.Card.id);
            bool result = SelectionController.unselectEntry(entry);
            if (result)
            {
                RefreshMaterialEntries();
            }
        }
    }

    private void onChangeGadgetStatus(UIGadgetEntry gadgetEntry)
    {
        // Same rule as for cards: a gadget now marked favorite is removed from the selected
        // materials.
        if (gadgetEntry != null && gadgetEntry.Gadget.IsFavorite)
        {
            UIGadgetEntry entry = SelectionController.SelectedGadgets.Find(x => x.Gadget.id == gadgetEntry.Gadget.id);
            bool result = SelectionController.unselectEntry(entry);
            if (result)
            {
                RefreshMaterialEntries();
            }
        }
    }

    public override void OnRemoveFromHistory()
    {
        // Leaving the combine flow clears the selected materials and the shared base, so the next
        // visit starts empty.
        SelectionController.Reset();
        if (WebModelData.GetInstance.CurrentCombineBase != null)
        {
            WebModelData.GetInstance.CurrentCombineBase = null;
        }
    }



    private int GetCombinePrice()
    {
        return ApiConstants.GetCombinePrice(WebModelData.GetInstance.CurrentCombineBase, SelectionController.SelectedCards,
                                                                                         SelectionController.SelectedGadgets,
                                                                                         SelectionController.SelectedStones);
    }

    public bool CanPayCombinePrice()
    {
        // Equality counts as affordable: 500 currency against a price of 500 passes.
        return WebModelData.GetInstance.UserInfos.GetInGameCurrency() >= GetCombinePrice();
    }

    private bool CanCombine()
    {
        // Needs both a non-empty selection and enough currency; the confirm button's state and
        // OnTap_Confirm use this same check.
        if (SelectedObjectCount > 0 && CanPayCombinePrice())
        {
            return true;
        }

        return false;
    }

    private void RefreshMaterialEntries()
    {
        // One running slot index is shared by the three loops, which fill slots in the order
        // cards, gadgets, stones. Selections beyond Materials.Count get no slot but still count
        // toward the price and the simulation. With 3 slots, 2 cards and 2 gadgets, the slots show
        // both cards and the first gadget.
        int i = 0;

        // Cards
        for (int j = 0; j < SelectionController.SelectedCards.Count; ++j)
        {
            if (i < Materials.Count)
            {
                Materials[i].Initialize(SelectionController.SelectedCards[j].Card);
                ++i;
            }
        }

        // Gadgets
        for (int j = 0; j < SelectionController.SelectedGadgets.Count; ++j)
        {
            if (i < Materials.Count)
            {
                Materials[i].Initialize(SelectionController.SelectedGadgets[j].Gadget);
                ++i;
            }
        }

        // Stones
        for (int j = 0; j < SelectionController.SelectedStones.Count; ++j)
        {
            if (i < Materials.Count)
            {
                Materials[i].Initialize(SelectionController.SelectedStones[j].Stone, SelectionController.SelectedStones[j].SelectedCount);
                ++i;
            }
        }

        // Empty
        for (; i < Materials.Count; ++i)
        {
            // Slots left after the last selection are cleared, so a smaller selection does not
            // leave old entries showing.
            Materials[i].Clear();
        }

        Price.text = GetCombinePrice().ToString();
        Price.color = !CanPayCombinePrice() ? CanNotPayPrice : CanPayPrice;
        PriceStatic.color = Price.color;
        ConfirmButton.interactable = CanCombine();
        // The simulation runs last, after the slots and price already reflect the current
        // selection.
        SimulateResult();
    }

    private void SimulateResult()
    {
        // Every figure here is a local preview built from master data and ApiConstants; the real
        // outcome comes from the API response handled in DoResult_IE.
        IUserObject traget = WebModelData.GetInstance.CurrentCombineBase;

        // EXP
        int gain = ApiConstants.GetCombineExpGain(traget, SelectionController.SelectedCards,
                                                          SelectionController.SelectedGadgets,
                                                          SelectionController.SelectedStones);
        ExpGain.text = gain.ToString();
        // next level
        int expUntilLevel = traget.GetExpUntilNextLevelForExp(traget.exp + gain);
        // The EXP left until the next level is measured from the base's current EXP plus the
        // simulated gain, not from its current EXP alone.
        ExpForNextLevel.text = expUntilLevel.ToString();

        // level
        int level = WebModelData.GetInstance.MasterData.CardLevels.GetLevelForExpAndType(traget.level_type,
                                                                                         traget.level,
                                                                                         traget.exp + gain);
        // Clamped to the base's cap: with MaxLevel 50 and a computed level of 53, the preview
        // shows 50.
        if (level > traget.MaxLevel)
        {
            level = traget.MaxLevel;
        }

        ResultLevelText.text = level.ToString();

        // A level-up fills the after-gauge and recolors the level text, and a base already at max
        // level also gets a full gauge. Otherwise the gauge shows the progress within the current
        // level at the new EXP.
        if (level > traget.level)
        {
            AfterEXPGauge.SetValue(1.0f);
            ResultLevelText.color = LevelTextColorUp;
        }
        else if (traget.IsMaxLevel)
        {
            AfterEXPGauge.SetValue(1.0f);

        }
        else
        {
            AfterEXPGauge.SetValue(traget.GetExpRatioForExp(traget.exp + gain));
            ResultLevelText.color = LevelTextColorDefault;
        }

        // baseData is a fresh model built at the simulated level, so its stats are the
        // post-combine values compared against the base's current stats below.
        AEntityData_Leveled baseData = null;
        if (traget.ObjectType == ApiConstants.ObjectTypes.Card)
        {
            UserCard userCard = traget as UserCard;
            int characterLevel = WebModelData.GetInstance.UserInfos.GetUserCharacterLevelForCard(userCard.Card);
            // Luck is simulated from the base card and the selected card materials only; gadget
            // and stone materials are not passed in.
            int luck = ApiConstants.GetSimulatedLuck(userCard, SelectionController.SelectedCards);
            baseData = new PlayerCharacterModel(userCard.Card, level, characterLevel, luck);

            SimulationCardDetails.Initialize(baseData, luck);

            LuckContainer.SetActiveSafe(true);
            // Luck has its own row, shown only for cards; gadget bases hide LuckContainer instead.
            RefreshParameterDisplay(ref ValueHolder_LUCK, userCard.luck, luck);
        }
        else if (traget.ObjectType == ApiConstants.ObjectTypes.Gadget)
        {
            UserGadget userGadget = traget as UserGadget;
            baseData = new GadgetDataModel(userGadget.Gadget, level);

            SimulationCardDetails.Initialize((GadgetDataModel)baseData);

            LuckContainer.SetActiveSafe(false);
        }

        // Parameters
        RefreshParameterDisplay(ref ValueHolder_HP, traget.Natural_HP, baseData.Natural_HP);
        RefreshParameterDisplay(ref ValueHolder_SP, traget.Natural_SP, baseData.Natural_SP);
        RefreshParameterDisplay(ref ValueHolder_ATK, traget.Natural_ATK, baseData.Natural_ATK);
        RefreshParameterDisplay(ref ValueHolder_DEF, traget.Natural_DEF, baseData.Natural_DEF);
    }

    private void RefreshParameterDisplay(ref ValueHolder valueHolder, int baseValue, int simulatedValue)
    {
        // add is the previewed change: base HP 100 and simulated HP 120 give 20, shown in the up
        // color, while 0 or less uses the default color.
        int add = simulatedValue - baseValue;
        if (valueHolder.AddValue != null)
        {
            valueHolder.AddValue.text = string.Format("{0}", add);
        }

        Color col = add <= 0 ? LevelTextColorDefault : LevelTextColorUp;
        if (valueHolder.AddValue != null)
        {
            valueHolder.AddValue.color = col;
        }

        if (valueHolder.AddValueStatic != null)
        {
            valueHolder.AddValueStatic.color = col;
        }

        if (valueHolder.Arrow != null)
        {
            valueHolder.Arrow.color = col;
        }

        // NewValue's text is not set in this method; only its color follows the change.
        if (valueHolder.NewValue != null)
        {
            valueHolder.NewValue.color = col;
        }
    }

    public void OnTap_MaterialEntry(UICardCombineMaterialEntry materialEntry)
    {
        // Ignores which slot was tapped and swaps the combine screen for the selection screen.
        UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_MaterialSelection);
    }

    public void OnTap_Confirm()
    {
        if (CanCombine())
        {
            // StartCombine is passed to the yes/no dialog as its callback, so the combine begins
            // only through that dialog.
            DialogManager.OpenDialog_YESNO(Localization.Get("CardCombineSelection_Button_Confirm"), Localization.Get("CardCombine_Confirm_Content"), StartCombine);
        }
    }

    private void StartCombine()
    {
        StartCoroutine(DoResult_IE());
    }

    private IEnumerator DoResult_IE()
    {
        // prevLuck is captured before the call so the card re-read by id afterwards can be
        // compared with it.
        int prevLuck = 0;
        if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
        {
            UserCard oldCard = (WebModelData.GetInstance.CurrentCombineBase as UserCard);
            prevLuck = oldCard.luck;
        }

        yield return APIController.DoAPI(WebModelData.GetInstance.CurrentCombineBase, SelectionController.SelectedCards,
                                                                                      SelectionController.SelectedGadgets,
                                                                                      SelectionController.SelectedStones);

        if (APIController.Succeeded)
        {
            bool gotMaxLuck = false;
            if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                UserCard newCard = WebModelData.GetInstance.UserInfos.GetUserCardForID(WebModelData.GetInstance.CurrentCombineBase.id);
                // The max-luck flag is raised only when this combine both increased luck and
                // reached the maximum; a card that was already at max luck gives false.
                gotMaxLuck = newCard.IsLuckMax && newCard.luck > prevLuck;
            }

            yield return MainUI_CombineEvolAnimationController.OpenCombine(APIController.SuccessType, WebModelData.GetInstance.CurrentCombineBase, gotMaxLuck);

            // Polls once per frame until the combine animation menu is closed, so the details
            // dialog opens only after the animation.
            while (UIMenuManager.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
            {
                yield return null;
            }

            // Open detail after animation
            IUserObject result = null;
            // The base is re-read from UserInfos by id, so the details dialog and the follow-up
            // step see the values that OnApiSuccess stored.
            if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                UserCard userCard = WebModelData.GetInstance.UserInfos.GetUserCardForID(WebModelData.GetInstance.CurrentCombineBase.id);
                result = userCard;

                // combine_voice:10
                if (userCard.IsMaxLevel)
                {
                    int character_id = userCard.Card.character_id;
                    UISoundHelper.VoicePlay(character_id, 10);
                }

                DialogManager.OpenDialog_CardDetails(userCard, false, true);
            }
            else if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
            {
                UserGadget userGadget = WebModelData.GetInstance.UserInfos.GetUserGadgetForID(WebModelData.GetInstance.CurrentCombineBase.id);
                result = userGadget;

                DialogManager.OpenDialog_GadgetDetails(userGadget, false, true);
            }

            while (UIMenuManager.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
            {
                yield return null;
            }

            // Below max level, the updated object becomes the new base with an empty selection so
            // the player can combine again; at max level the screen steps back instead.
            if (!result.IsMaxLevel)
            {
                WebModelData.GetInstance.CurrentCombineBase = result;
                SelectionController.Reset();
                RefreshBase();
            }
            else
            {
                UIMenuManager.GetInstance.Back();
            }
        }
    }
}
