/*
 * Gadget version of the draw animation. It stores the drawn gadgets and the gacha id, runs the
 * base animation without a pattern stage, and maps gadget rarities to rarity state names. Each
 * round opens the gadget details dialog for its gadget and waits on GadgetDetailController.IsOpen.
 */
using System.Collections.Generic;
using UnityEngine;
using static Constants;

public class GachaAnimation_Gadget : AGachaAnimation {

    /// <summary>
    /// Indexed by the key DrawLots returns, so effect keys must lie in 0..8. Keys 2 to 8 all give
    /// PATTERN_3, and 0 gives PATTERN_1.
    /// </summary>
    private static readonly string[] GachaPatternCutIns = { "PATTERN_1", "PATTERN_2", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3", "PATTERN_3" };
    private static readonly string[] GachaRarityCutIns = { "RARITY_1", "RARITY_2", "RARITY_3" };

    private List<Models.UserGadget> newGadgets = new List<Models.UserGadget>();
    private int GachaID;

    protected override string GachaObjectPath {
        get {
            return "UIAnimations/Gacha/GachaGadgetAnimation";
        }
    }

    protected override string MiddleGachaObjectPath {
        get {
            return "UIAnimations/Gacha/GachaMiddleAnimation";
        }
    }

    public UnityEngine.Coroutine PlayAnimation(List<Models.UserGadget> gadgets, int gacha_id) {
        this.newGadgets = gadgets;
        this.GachaID = gacha_id;
        // false lets a click skip START and leaves out the pattern stage.
        return base.PlayAnimation(this.newGadgets.Count, false);
    }

    /// <summary>
    /// Takes the effect entry for this gacha id and the highest gadget rarity and draws a key from
    /// it with DrawLots. When no gadget is above rarity 0 or no entry matches, the key stays 0 and
    /// PATTERN_1 is returned.
    /// </summary>
    protected override string GetPatternAnimationName() {
        int max_rarity_id = 0;
        int drawGachaRarity = 0;
        foreach (Models.UserGadget gadget in newGadgets)
        {
            if (max_rarity_id < gadget.Gadget.rarity_id)
            {
                max_rarity_id = gadget.Gadget.rarity_id;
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
        var gadget = this.newGadgets[objectIndex].Gadget;
        var rarity = gadget.rarity_id;
        var cutInID = this.ConvertToCutInID(rarity);
        var name = GachaRarityCutIns[cutInID];
        return name;
    }

    protected override void OpenDetailsOfObjectIndex(int objectIndex) {
        DialogManager.OpenDialog_GadgetDetails(this.newGadgets[objectIndex], true, true);
    }

    protected override bool IsDetailsOpen() {
        return MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.IsOpen;
    }

    /// <summary>
    /// Rarities 1 to 3 give RARITY_1 and 4 gives RARITY_2. Anything else, such as 5, gives
    /// RARITY_3.
    /// </summary>
    private int ConvertToCutInID(int rarity_id) {
        switch (rarity_id) {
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
