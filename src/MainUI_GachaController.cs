/*
 * Drives the gacha menu. It builds a pooled entry for each open gacha, keeps the description text
 * in step with the scrolled-to entry, and runs a draw from confirmation through the server call,
 * the card or gadget animation and the result menu. Initialize_IE fills the entry pool and caches
 * the result menu's listener, and both are used later by refreshEntries and DoGacha_IE.
 * TargetGacha holds a gacha to scroll to on the next refresh; it comes either from a banner
 * parameter ID or from the draw just made. IsExecutingGacha is true while a draw coroutine runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainUI_GachaController : AUIMenuEventListener {

    public MainUI_GachaEntry GachaEntryPrefab;
    public Transform Holder;

    public GachaAnimation_Card SpineGachaCutIn;
    public GachaAnimation_Gadget GachaGadget;

    public Text GachaDescriptionText;
    public UITweener GachaDescriptionTweener;

    public MainUI_Gacha_APIController APIController;

    public UIScrollRectSubDivision ScrollRect;

    [NonSerialized]
    public List<MainUI_GachaEntry> GachaEntries = new List<MainUI_GachaEntry>();

    PoolSystem<MainUI_GachaEntry> gachaEntryPool = new PoolSystem<MainUI_GachaEntry>();

    MainUI_GachaResultController GachaResultController;

    public bool IsExecutingGacha { get; private set; }

    Models.MasterData_Gacha TargetGacha;

    Coroutine descriptionFadeCoroutine;

    void Awake(){
        // Each scroll page change updates the description for that page's gacha.
        ScrollRect.OnChangeCurrSubDivision += OnChangeCurrSubDivision;
    }

    public override Coroutine Initialize(){
        return this.StartCoroutine(Initialize_IE());
    }

    IEnumerator Initialize_IE(){
        var gachaCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Gachas.Gachas.Count;
        // The pool is sized to every gacha in master data, closed ones included, so every open
        // gacha can get an entry.
        gachaEntryPool.GeneratePoolFromPrefab(GachaEntryPrefab, gachaCount, Holder);

        // The result menu is loaded here and its listener kept, because DoGacha_IE calls
        // DoGachaResult on it after multi-draws.
        yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(UIMenuDefinitions.Menu.GashaResult);
        var menu      = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.GashaResult);
        GachaResultController = menu.MenuEventListener as MainUI_GachaResultController;
    }

    void OnChangeCurrSubDivision(int subDivision) {
        // Guards against an empty list or a page index beyond the entries.
        if(GachaEntries.Count > 0 && subDivision < GachaEntries.Count) {
            var desc = GachaEntries[subDivision].Gacha.description;
            // Stops the description fade already running, so it does not later
            // write its older text over the new one.
            if (descriptionFadeCoroutine != null) {
                this.StopCoroutine(descriptionFadeCoroutine);
            }
            descriptionFadeCoroutine = this.StartCoroutine(DoDescriptionFade_IE(desc));
        }
    }

    IEnumerator DoDescriptionFade_IE(string newText) {
        // Fades the text out, waits until tweenFactor reaches 0, swaps the text, then fades it
        // back in.
        GachaDescriptionTweener.PlayReverse();
        while (GachaDescriptionTweener.tweenFactor > 0F) {
            yield return null;
        }
        GachaDescriptionText.text = newText;
        GachaDescriptionTweener.PlayForward();
    }

    #region AUIMenuEventListener implementation

    public override void OnMenuActivate ()
    {
        base.OnMenuActivate ();
        refreshEntries();
    }

    #endregion

    void generateGachaEntry(Models.MasterData_Gacha gacha) {
        var entry = gachaEntryPool.Get();
        entry.Initialize(gacha);
        // Removing the handler before adding it keeps a reused pooled entry from firing the
        // handler twice.
        entry.OnTap_GachaButton -= OnTap_PlayButton;
        entry.OnTap_GachaButton += OnTap_PlayButton;
        entry.gameObject.SetActive(true);

        GachaEntries.Add(entry);
    }

    void refreshEntries() {
        // Earlier entries are dropped and deactivated so the pool can hand them out again for the
        // current open gachas.
        GachaEntries.Clear();
        gachaEntryPool.DeactivateAll();

        for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.MasterData.Gachas.Gachas.Count; i++) {
            if(MonoSingleton<WebModelData>.GetInstance.MasterData.Gachas.Gachas[i].IsOpen)
            generateGachaEntry(MonoSingleton<WebModelData>.GetInstance.MasterData.Gachas.Gachas[i]);
        }

        bool noTargetGacha = true;
        int parameter_id = SimpleSingleton<BannerManager>.GetInstance.GetParameterID();

        // A positive parameter ID from BannerManager selects the matching open gacha; if none
        // matches, TargetGacha keeps its previous value.
        if (parameter_id > 0) {
            MainUI_GachaEntry tgt = GachaEntries.Find(x => x.Gacha.gacha_id == parameter_id);
            if (tgt != null){
                TargetGacha = tgt.Gacha;
            }
        }

        // When the target is found it is cleared after warping, so later refreshes start at the
        // top. When it is not found, it stays set.
        if(TargetGacha != null) {
            int idx = GachaEntries.FindIndex(x=>x.gameObject.activeSelf && x.Gacha==TargetGacha);
            if(idx >= 0) {
                noTargetGacha = false;
                ScrollRect.WarpToSubDivision(idx);
                TargetGacha = null;
            }
        }

        if (noTargetGacha) {
            ScrollRect.WarpToTop();
            // Sets the description for the first entry directly after warping to the top.
            OnChangeCurrSubDivision(0);
        }
    }

    public void ScrollToGacha(MainUI_GachaEntry gachaEntry) {
        int idx = GachaEntries.IndexOf(gachaEntry);
        ScrollRect.GoToSubDivision(idx);
    }

    #region Clickable Events

    public void OnTap_PurchaseOrb() {
        DialogManager.OpenDialog_Shop();
    }

    public void OnTap_Rate() {
        // CurrSubDivision indexes GachaEntries; for example, page 2 with three entries shows the
        // third gacha's rate page.
        if (GachaEntries.Count > 0 && ScrollRect.CurrSubDivision < GachaEntries.Count) {
            var currGacha = GachaEntries[ScrollRect.CurrSubDivision].Gacha;
            var gachaID = currGacha.gacha_id;

            if (gachaID > 0) {
                // GachaID_URL is a format string whose {0} receives the gacha ID.
                string url = string.Format(GameConfig.GachaID_URL, gachaID);
                DialogManager.OpenDialog_WebView(url, Localization.Get("WebView_Title_GashaRate"));
            }
        }
    }

    void OnTap_PlayButton(Models.MasterData_Gacha gacha, Models.MasterData_GachaPrice gachaPrice){
        var consumeItem = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(gachaPrice.ConsumeItem);
        // The confirmation appears only when the price's consume item exists in master data;
        // otherwise the tap does nothing.
        if (consumeItem != null) {
            var title = string.Format(Localization.Get("Gasha_Play_Confirm"), gachaPrice.draw_count, gachaPrice.consume_num, consumeItem.name);
            DialogManager.OpenDialog_YESNO(title, () => {
                OnConfirm_Play(gacha, gachaPrice);
            });
        }
    }

    void OnConfirm_Play(Models.MasterData_Gacha gacha, Models.MasterData_GachaPrice gachaPrice){
        var currCardInvSize   = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
        var currGadgetInvSize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize();

        // A draw is blocked only when the owned count already exceeds the box size. For example,
        // with a size of 100, 101 owned gadgets blocks and 100 owned does not.
        if ((gacha.draw_type == Models.MasterData_Gacha.DrawTypes.Gadget 
            || gacha.draw_type == Models.MasterData_Gacha.DrawTypes.Both)
            && currGadgetInvSize < MonoSingleton<WebModelData>.GetInstance.UserInfos.gadget.Count) {

            DialogManager.OpenDialog_OK(Localization.Get("ERROR_GADGET_MAX_COUNT"));
            return;
        }

        if ((gacha.draw_type == Models.MasterData_Gacha.DrawTypes.Card 
            || gacha.draw_type == Models.MasterData_Gacha.DrawTypes.Both)
            && currCardInvSize   < MonoSingleton<WebModelData>.GetInstance.UserInfos.card.Count){

            DialogManager.OpenDialog_OK(Localization.Get("ERROR_CARD_MAX_COUNT"));
            return;
        }

        // The draw starts only after both inventory checks pass.
        this.StartCoroutine(DoGacha_IE(gacha, gachaPrice));
    }

    IEnumerator DoGacha_IE(Models.MasterData_Gacha gacha, Models.MasterData_GachaPrice gachaPrice){
        IsExecutingGacha = true;

        // Lets the refreshEntries call at the end scroll back to this gacha.
        TargetGacha = gacha;

        yield return APIController.DoAPI(gachaPrice);

        if (APIController.Success) {
            SoundManager.StopBGM();

            AGachaAnimation gachaAnimController = null;
            // Cards take priority, so when both cards and gadgets are drawn only the card
            // animation plays.
            if (APIController.NewCards.Count > 0) {
                SpineGachaCutIn.PlayAnimation(APIController.NewCards, gacha.gacha_id);
                gachaAnimController = SpineGachaCutIn;
            }else if (APIController.NewGadgets.Count > 0) {
                GachaGadget.PlayAnimation(APIController.NewGadgets, gacha.gacha_id);
                gachaAnimController = GachaGadget;
            }
            //Should we open the gacha result?
            bool openGachaResult = APIController.NewCards.Count > 1 || APIController.NewGadgets.Count > 1;

            if (openGachaResult) {
                // The menu is opened before waiting on the animation, so it is in place when the
                // animation ends.
                yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.GashaResult);
            }

            // A null controller, meaning nothing was drawn to animate, skips the wait.
            while (gachaAnimController != null && gachaAnimController.IsPlaying) {
                yield return null;
            }

            if (openGachaResult) {
                yield return GachaResultController.DoGachaResult(
                    APIController.NewCards,
                    APIController.NewGadgets,
                    APIController.NewStones,
                    APIController.NewBonuses);
            }

            SoundManager.PlayBGM("5", false);
        }

        // Runs whether or not the call succeeded. It rebuilds the entries, including free-point
        // buttons, and warps back to TargetGacha.
        refreshEntries();

        IsExecutingGacha = false;
    }

    public void OnTap_ContractButton(){
        var url = GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS;
        DialogManager.OpenDialog_WebView(url, Localization.Get("WebView_Title_Contract"));
    }

    #endregion
}
