/*
 * Shows the results of a draw one entry at a time, then the bonus messages. DoGachaResult runs
 * DoResult_IE, which takes pooled entries for stones, then cards, then gadgets, and plays each
 * entry's animation through DoEntryAnim before moving to the next. While this runs, OnTap_Next
 * turns on skip mode, which makes the current and all later entries jump to their end. Once
 * everything is shown, OnTap_Next closes the menu instead. Deactivating the menu deactivates every
 * pooled entry.
 */
using static Constants;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_GachaResultController : AUIMenuEventListener {

    public MainUI_GachaResultEntry EntryPrefab;
    public Transform Holder;

    private PoolSystem<MainUI_GachaResultEntry> entryPool = new PoolSystem<MainUI_GachaResultEntry>();

    /// <summary>
    /// True while DoResult_IE runs, including while bonus dialogs are open. OnTap_Next reads it to
    /// choose between skipping and closing.
    /// </summary>
    public bool IsInAnimation { get; private set; }
    /// <summary>
    /// Reset at the start of each result run, and once set it stays on until the next run.
    /// </summary>
    public bool IsInSkipMode { get; private set; }
    public override Coroutine Initialize() {
        // Eleven entries are created up front under Holder.
        this.entryPool.GeneratePoolFromPrefab(this.EntryPrefab, 11, this.Holder);
        return base.Initialize();
    }

    public override void OnMenuDeactivate() {
        base.OnMenuDeactivate();
        this.entryPool.DeactivateAll();
    }

    public Coroutine DoGachaResult(List<UserCard> cards, List<UserGadget> gadgets, List<UserStone> stones, List<Models.MasterData_GachaBonus> bonuses) {
        return base.StartCoroutine(this.DoResult_IE(cards, gadgets, stones, bonuses));
    }

    public void OnTap_Next() {
        if (this.IsInAnimation) {
            this.IsInSkipMode = true;
        } else {
            MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
        }
    }

    /// <summary>
    /// In skip mode the animation is not started, only jumped to its end. Otherwise the entry
    /// plays, and each frame checks whether skip mode has turned on.
    /// </summary>
    private IEnumerator DoEntryAnim(MainUI_GachaResultEntry entry) {
        if (this.IsInSkipMode) {
            entry.SkipAnimation();
        } else {
            entry.DoAnimation();
            while (entry.IsPlaying) {
                if (this.IsInSkipMode) {
                    entry.SkipAnimation();
                }
                yield return null;
            }
        }
    }

    private IEnumerator DoResult_IE(List<UserCard> cards, List<UserGadget> gadgets, List<UserStone> stones, List<Models.MasterData_GachaBonus> bonuses) {
        IsInAnimation = true;
        IsInSkipMode = false;
        if (stones != null)
        {
            for (var i = 0; i < stones.Count; i++)
            {
                var entry = this.entryPool.Get();
                entry.Initialize(stones[i].Stone, stones[i].num);
                entry.gameObject.SetActive(true);
                yield return StartCoroutine(DoEntryAnim(entry));
            }
        }
        if (cards != null) {
            for (var i = 0; i < cards.Count; i++) {
                var entry = this.entryPool.Get();
                entry.Initialize(cards[i]);
                entry.gameObject.SetActive(true);
                yield return StartCoroutine(DoEntryAnim(entry));
            }
        }
        if (gadgets != null) {
            for (var i = 0; i < gadgets.Count; i++) {
                var entry = this.entryPool.Get();
                entry.Initialize(gadgets[i]);
                entry.gameObject.SetActive(true);
                yield return StartCoroutine(DoEntryAnim(entry));
            }
        }

        if (bonuses != null)
        {
            for (var i = 0; i < bonuses.Count; i++)
            {
                // Bonuses with object_type 1 show no dialog. Others are looked up as items by
                // object_id, and an unknown item id is passed over.
                if (bonuses[i].object_type != 1)
                 {
                    Models.MasterData_Item item = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(bonuses[i].object_id);
                    if (item != null)
                    {
                        var itemName = item.name; 
                        var bonusNum = bonuses[i].num;

                        string content = string.Format(Localization.Get("Gasha_Text_Omake"), bonusNum, itemName);
                        DialogManager.OpenDialog_OK(content, null);
                        // Waits for each OK dialog to close, so bonus messages appear one at a
                        // time.
                        while (MonoSingleton<DialogManager>.GetInstance.OKController.IsOpen)
                        {
                            yield return null;
                        }
                    }
                }

            }
        }
        IsInAnimation = false;
    }
}
