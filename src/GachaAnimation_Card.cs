/*
 * Card version of the draw animation. It stores the drawn cards and the gacha id, runs the base
 * animation with a pattern stage, and maps card rarities to state names. The pattern comes from
 * DrawLots over the effect entry that matches the gacha id and the highest rarity drawn. Each
 * round opens the card details dialog for its card and waits on CardDetailController.IsOpen.
 */
using System.Collections.Generic;
using UnityEngine;
using static Constants;

public class GachaAnimation_Card : AGachaAnimation {

    /// <summary>
    /// Indexed by the key DrawLots returns, so effect keys must lie in 0..8. Keys 2 to 8 all give
    /// PATTERN_3. Key 0, which also results when no effect entry matches or no card is above rarity
    /// 0, gives PATTERN_1.
    /// </summary>
    private static readonly string[] GachaPatternCutIns = { "PATTERN_1", "PATTERN_2", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3" };
    private static readonly string[] GachaRarityCutIns = { "RARITY_1", "RARITY_2", "RARITY_3" };

    private List<Models.UserCard> newCards = new List<Models.UserCard> ();
    private int GachaID;

    protected override string GachaObjectPath
    {
        get
        {
            return "UIAnimations/Gacha/GachaAnimation";
        }
    }

    protected override string MiddleGachaObjectPath
    {
        get
        {
            return "UIAnimations/Gacha/GachaMiddleAnimation";
        }
    }

    public UnityEngine.Coroutine PlayAnimation(List<Models.UserCard> cards, int gacha_id) {
        this.newCards = cards;
        this.GachaID = gacha_id;
        // true makes START unskippable and adds the pattern stage before the rarity rounds.
        return base.PlayAnimation(this.newCards.Count, true);
    }

    protected override string GetPatternAnimationName() {

        int max_rarity_id = 0;
        int drawGachaRarity = 0;
        // max_rarity_id stays 0 for an empty list, and then no effect entry is looked up.
        foreach (Models.UserCard card in newCards)
        {
            if (max_rarity_id < card.Card.rarity_id)
            {
                max_rarity_id = card.Card.rarity_id;
            }
        }
        List<Models.MasterData_GachaEffect> effectList = MonoSingleton<WebModelData>.GetInstance.MasterData.GachaEffects.GachaEffects;

        if (max_rarity_id > 0)
        {
            Models.MasterData_GachaEffect data = effectList.Find(x => x.gacha_id == GachaID && x.rarity_id == max_rarity_id);
            if (data != null)
            {
                drawGachaRarity = base.DrawLots(data);
            }
        }

        var animState = GachaPatternCutIns[drawGachaRarity];
        return animState;
    }

    protected override string GetRarityAnimationName(int objectIndex) {
        var rarity = this.newCards[objectIndex].Card.rarity_id;
        var cutInID = this.ConvertToCutInID(rarity);
        var name = GachaRarityCutIns[cutInID];
        return name;
    }

    protected override void OpenDetailsOfObjectIndex(int objectIndex) {
        DialogManager.OpenDialog_CardDetails(this.newCards[objectIndex], true, true);   
    }

    protected override bool IsDetailsOpen() {
        return MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen;
    }

    /// <summary>
    /// Rarities 1 to 3 share the first cut-in and 4 uses the second. Any other value, such as 5 or
    /// 0, uses the third.
    /// </summary>
    private int ConvertToCutInID(int rarity_id) {
        switch(rarity_id) {
            case 1:
            case 2:
            case 3:
                return 0;
            case 4:
                return 1;
            default:
                return 2;
        }
    }

}
