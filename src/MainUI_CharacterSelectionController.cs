/*
 * Builds the character picker as a grid of pooled entries, ten per row: one entry per owned
 * character, plus locked padding up to a multiple of ten. Initialize creates the pool and
 * subscribes Refresh to the character-change event. OnMenuActivate rebuilds the grid and brings up
 * the shared common area. Tapping an entry writes its id into the current lesson and raises that
 * event, so Refresh runs again and the marks and next button follow the choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター選択画面.
/// </summary>
public class MainUI_CharacterSelectionController : AUIMenuEventListener
{
    [SerializeField] private SubGame_CommonAreaController commonAreaController;
    [SerializeField] private SubGame_CharacterSelectionEntry entryPrefab;
    [SerializeField] private Transform entryHolder;
    // 1フレームに10個追加しないように対処.
    [SerializeField] private Transform entryBaseHolderPrefab;

    [SerializeField] private Text CharacterNum;

    /// <summary>
    /// Created in Initialize, which must run before Refresh or GenerateEntries use it; its count
    /// decides how many entries Refresh lays out.
    /// </summary>
    private PoolSystem<SubGame_CharacterSelectionEntry> entryPool;

    [NonSerialized]
    public List<SubGame_CharacterSelectionEntry> entries = new List<SubGame_CharacterSelectionEntry>();

    /// <summary>
    /// Row containers in row order: element n holds entries 10n to 10n+9, and rows are reused by
    /// later refreshes.
    /// </summary>
    private List<Transform> entryBaseHolderList = new List<Transform>();

    /// <summary>
    /// 画面が生成されたときに呼ばれます.
    /// </summary>
    public override Coroutine Initialize()
    {
        entryPool = new PoolSystem<SubGame_CharacterSelectionEntry>();

        // コモンエリアコントローラのアクティベイト処理.
        commonAreaController.Activate();

        commonAreaController.AbleToSetVisibleModel = true;

        // 選択項目生成処理.
        GenerateEntries();

        // CharacterStatusでの設定処理を作成するために、ChangeCharacter時に呼ぶ.
        SimpleSingleton<SubGameManager>.GetInstance.AddEvent_ChangeCharacter(this.Refresh);

        return null;
    }



    /// <summary>
    /// 画面が表示されたときに呼ばれます.
    /// </summary>
    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        // Refresh runs before the common area is activated, so the selection marks are current
        // when the area appears.
        Refresh();

        // コモンエリアコントローラのアクティベイト処理.
        commonAreaController.SetCurrentSelection(SubGame_CommonAreaController.SelectionState.CharacterSelection);
        commonAreaController.AbleToSetVisibleModel = true;
        commonAreaController.Activate();

        // A user_character_id of -1 means no character is picked for this lesson yet, so the next
        // step is not offered.
        if (SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.user_character_id != -1)
        {
            commonAreaController.SetVisibleNextButton(true);
        }
        else
        {
            commonAreaController.SetVisibleNextButton(false);
        }

        CharacterNum.text = string.Format(Localization.Get("CharacterStatus_ChracterCount"), MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Count);
    }


    /// <summary>
    /// 画面が非表示になったときに呼ばれます.
    /// </summary>
    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();

        //　コモンエリアコントローラのディアクティベイト処理.
        commonAreaController.Deactivate();

        commonAreaController.SetVisibleNextButton(false);
    }


    // フォーカス取得.
    public override void OnGainFocus()
    {
        base.OnGainFocus();
        commonAreaController.SetCharacterModelVisible(true);
    }


    // フォーカス喪失.
    public override void OnLoseFocus()
    {
        base.OnLoseFocus();

        // スキップしなければ.
        if(!commonAreaController.IgnoreLoseFocus)
        {
            commonAreaController.SetCharacterModelVisible(false);
        }

        // One-shot flag: it is cleared here whichever branch ran, so only the one focus loss right
        // after it was set skips hiding the model.
        commonAreaController.IgnoreLoseFocus = false;
    }



    public void Refresh()
    {
        // The pool is grown first to cover the current character count, then every pooled entry is
        // deactivated, reinitialized and listed again in entries.
        GenerateEntries();
        this.entries.Clear();
        entryPool.DeactivateAll();
        Transform gridHolder = null;
        for (int i = 0; i < entryPool.GetCount(); i++)
        {
            // Each tenth index starts a row: index 0 takes row 0, index 10 row 1, and so on.
            if (i % 10 == 0)
            {
                gridHolder = this.GetGridHolder(i);
            }

            Models.UserCharacter model = null;
            // Indices past the owned characters keep a null model, which the entry shows as
            // locked.
            if (i < MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Count)
            {
                model = MonoSingleton<WebModelData>.GetInstance.UserInfos.character[i];
            }

            SubGame_CharacterSelectionEntry entry = entryPool.Get();
            entry.Initialize(model);
            entry.OnTapEntry += OnTapEntry;
            this.entries.Add(entry);

            entry.transform.SetParent(gridHolder, false);
            entry.gameObject.SetActive(true);
        }

        if (SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.user_character_id != -1)
        {
            commonAreaController.SetVisibleNextButton(true);
        }
        else
        {
            commonAreaController.SetVisibleNextButton(false);
        }
    }
    
    // 行の生成
    Transform GetGridHolder(int index)
    {
        Transform result = null;

        // index / 10 is the row number; a missing row is created under entryHolder and appended,
        // so list order matches row order while rows are asked for in increasing order, as Refresh
        // does.
        if(entryBaseHolderList.Count > (index / 10))
        {
            result = entryBaseHolderList[index / 10];
        }
        else
        {
            GameObject newHolder = GameObject.Instantiate(entryBaseHolderPrefab.gameObject);
            result = newHolder.transform;
            newHolder.transform.SetParent(entryHolder, false);
            entryBaseHolderList.Add(result);
        }
        return result;
    }


    // オブジェクトプーリングの生成.
    private void GenerateEntries()
    {
        // 取得データが存在する時に１０ずつ増やしながらプーリングしていく.
        int poolMax = MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Count;
        // Rounds up to a multiple of ten: 23 leaves 3, 10 - 3 = 7, giving 30 slots; 20 gives (10 -
        // 0) % 10 = 0 and stays 20; 0 stays 0.
        poolMax += (10 - (poolMax % 10)) % 10;

        entryPool.GeneratePoolFromPrefab(entryPrefab, poolMax, entryHolder);
    }

    private void OnTapEntry(UIEntry<Models.UserCharacter> entry)
    {
        // A padding slot past the last character has no model: it is locked, and picks nothing.
        if (entry.Model == null)
        {
            return;
        }
        // 選択したキャラクターのユーザーキャラクターIDを次回プレイに保存する（次のオブジェクトがレッスンデータで保存しているユーザーキャラクターIDを参照する）.
        SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.user_character_id = entry.Model.id;
        // The id is written before the event is raised, so every listener, including Refresh here
        // and the common area, reads the new choice.
        SimpleSingleton<SubGameManager>.GetInstance.CallEvent_ChangeCharacter();
    }

}
