/*
 * Drives the panel shared by the lesson setup menus: lesson name and time, the chosen character's
 * models, status text and sub cards, and the next and result buttons. Menus call Activate and
 * Deactivate, which keep a reference count, so only the first activation shows the panel and only
 * the count reaching zero hides it. Start subscribes handlers to the SubGameManager events, so a
 * character change, item use or curriculum change refreshes the matching part. LateUpdate counts
 * down a running lesson and marks it finished locally at zero. The next and back buttons set the
 * flags that the menus' focus handlers read.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubGame_CommonAreaController : MonoBehaviour
{
    [Serializable]
    private class LessonInfoArea
    {
        public Text lessonName;
        public Text lessonTime;
    }

    [Serializable]
    public class ButtonArea
    {
        public Button nextButton;
        public Button goResultButton;
    }

    /// <summary>
    /// Maps a selection state to the transform the panel follows while that state is current; the
    /// first pair with a matching state is used.
    /// </summary>
    [Serializable]
    private class FollowTFPair
    {
        public SelectionState selectionState;
        public Transform targetTF;
    }


    /// <summary>
    /// Holds references to the status widgets; SettingData fills it in Awake from the instantiated
    /// status object, replacing what was serialized.
    /// </summary>
    [Serializable]
    private class CharacterStatusText
    {
        public Text CharacterName; // 名前
        public Text CharacterRuby; // 名前読み（ふりがな）
        public Text level;    // レベル
        public Text exp;      // 次のレベルまでの経験値
        public UIGauge gauge; // 経験値ゲージ
        public Text bonusHP;  // HPボーナス値
        public Text bonusCRT; // 必殺技率ボーナス値
        public Text bonusATK; // 攻撃力ボーナス値
        public Text bonusDEF; // 守備値ボーナス値

        public GameObject ExpUntilNextContainer; // 次のレベルまで
        public GameObject MaxLevelContainer;     // 最大レベル
    }


    [SerializeField] private LessonInfoArea lessonInfoArea;
    [SerializeField] public ButtonArea buttonArea;
    [SerializeField] private List<FollowTFPair> followTFPairList;
    public GameObject LessonTitleContainer;

    [SerializeField] private SubGame_SlotDetailCharacter characterController;
    /// <summary>
    /// Gates SetCharacterModelVisible(true): while false, models can be hidden but not shown.
    /// Character selection sets it, and OnTap_NextButton and BackButtonEvent clear it.
    /// </summary>
    public bool AbleToSetVisibleModel { get; set; }

    /// <summary>
    /// Activate calls not yet matched by Deactivate; FirstInit, the result flow and the forced
    /// return also set it directly.
    /// </summary>
    private int referenceCount = 0;

    private CanvasGroup canvasGroup;

    public enum SelectionState
    {
        None = 0,
        CharacterSelection = 1,
        TimeSelection,
        ItemSelection,
    }

    private SelectionState currentSelectionState;

    [SerializeField] private List<MainUI_CharacterStatusSettingController.SubCard> subCardList;
    [SerializeField] private CharacterStatusText characterStatusText;
    [SerializeField] private GameObject characterStatusModel;
    /// <summary>
    /// Instance of characterStatusModel made in Awake; the refresh methods switch its visibility
    /// with the lesson state.
    /// </summary>
    private GameObject characterData;
    [SerializeField] private Transform characterDataSpace;

    public GameObject SubCardContainer;

    /// <summary>
    /// Set just before a menu change that should not hide the model; the character selection menu's
    /// OnLoseFocus reads and clears it.
    /// </summary>
    public bool IgnoreLoseFocus = false;

    private void Awake()
    {
        this.canvasGroup = this.GetComponent<CanvasGroup>();
        // Awake runs before Start, so the status object exists and is wired by SettingData before
        // any refresh touches characterData or the status fields; it stays hidden until a refresh
        // shows it.
        characterData = Instantiate(characterStatusModel.gameObject);
        characterData.transform.SetParent(characterDataSpace, false);
        SettingData();
        characterData.GetComponent<MainUI_CharacterStatusSettingController>().ModelSettingActivateChange(false); 
        characterData.SetActive(false);
    }

    private void Start()
    {
        // Each handler hides both buttons first, so only what it turns back on stays visible; a
        // character change always ends with the next button shown.
        SimpleSingleton<SubGameManager>.GetInstance.AddEvent_ChangeCarriclum(() =>
        {
            SetVisivleAllButton(false);
            this.RefreshCarriculumInfo();
        });
        SimpleSingleton<SubGameManager>.GetInstance.AddEvent_ChangeCharacter(() =>
        {
            SetVisivleAllButton(false);
            SetVisibleNextButton(true);
            this.RefreshCharacterInfo();
        });
        SimpleSingleton<SubGameManager>.GetInstance.AddEvent_UseItem(() =>
        {
            SetVisivleAllButton(false);
            this.RefreshCharacterInfo();
        });
        SimpleSingleton<SubGameManager>.GetInstance.AddEvent_RefreshAll(() =>
        {
            SetVisivleAllButton(false);
            this.Refresh();
        });

        // Hands the manager this panel's forced return, so it can be started without a reference
        // to this object.
        SimpleSingleton<SubGameManager>.GetInstance.ReturnSlotSelectionForce = this.ReturnSlotSelectionForce;

        SimpleSingleton<SubGameManager>.GetInstance.FirstInit = () =>
        {
            // A fresh start begins with no outstanding activations.
            referenceCount = 0;
        };
    }

    // メニューからの制御用.
    public void Activate()
    {
        // Only the step from 0 to 1 does the setup; nested calls just count, so two Activate calls
        // need two Deactivate calls before the panel hides.
        referenceCount++;

        if (referenceCount == 1)
        {
            characterController.SetVisibleDuringLessonBG(false);
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            this.SetVisivleAllButton(false);
            this.Refresh();
            // Follows the target for currentSelectionState, so the caller sets the state first, as
            // character selection does in OnMenuActivate.
            this.SetFollowTF();

            // BackButtonControllerイベント登録.
            SimpleSingleton<MainSceneAccessoryController>.GetInstance.BackButtonController.OnTapped_Back += this.BackButtonEvent;
        }
    }

    // メニューからの制御用.
    public void Deactivate()
    {
        referenceCount--;
        // <= 0 also covers a count pushed below zero, as in the forced return, which zeroes it
        // before calling this.
        if (referenceCount <= 0)
        {
            this.canvasGroup.alpha = 0;
            this.canvasGroup.interactable = false;
            this.canvasGroup.blocksRaycasts = false;
            characterController.DestroyAllModels();
            // Forgetting the shown id makes the next RefreshCharacterInfo rebuild the models
            // destroyed just above, even for the same character.
            currentCharacterID = -1;

            this.SetVisivleAllButton(false);
            // Runs before the state is reset to None, so it still uses the target of the state
            // that was current.
            this.SetFollowTF();
            this.currentSelectionState = SelectionState.None;

            // BackButtonControllerイベント削除.
            SimpleSingleton<MainSceneAccessoryController>.GetInstance.BackButtonController.OnTapped_Back -= this.BackButtonEvent;
        }
    }

    /// <summary>
    /// Order decides characterData's visibility: RefreshCharacterInfo may show it,
    /// RefreshLessonInfo hides it, and RefreshCarriculumInfo shows it again only when a lesson time
    /// is chosen and end_time is -1.
    /// </summary>
    public void Refresh()
    {
        this.RefreshCharacterInfo();
        this.RefreshLessonInfo();
        this.RefreshCarriculumInfo();
    }

    public void RefreshLessonInfo()
    {
        characterData.SetActive(false);

        // レッスン情報列のリフレッシュ.
        Models.MasterData_Lesson currentLesson = null;

        // The lesson is found in two steps: lesson time id to a lesson time record, whose
        // lesson_id then picks the lesson from the master list.
        int currentCarriculumID = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.lesson_time_id;

        // 講義時間テーブルからレッスンマスターを取得する.
        Models.MasterData_LessonTime masterCarriculum = MonoSingleton<WebModelData>.GetInstance.MasterData.LessonTimes.GetLessonIDForLessonTimeID(currentCarriculumID);
        // 講義時間テーブルにデータがあれば.
        if (masterCarriculum != null)
        {
            // レッスンマスターテーブルから該当レッスンを取得する.
            Models.MasterData_Lesson tmpMasterLesson = MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons.Find(x => x.lesson_id == masterCarriculum.lesson_id);
            // 取得できればマスターレッスンをセットする.
            if (tmpMasterLesson != null)
            {
                // Cached on the current lesson; if either lookup fails, the previously cached
                // MasterLesson is kept and shown.
                SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.MasterLesson = tmpMasterLesson;
            }
        }

        currentLesson = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.MasterLesson;

        if (currentLesson != null)
        {
            lessonInfoArea.lessonName.text = currentLesson.lesson_name;

            Models.MasterData_Character masterTeacherCharacter = MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(currentLesson.teacher_id);
        }
    }

    public void RefreshCarriculumInfo()
    {
        int carriculumID = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.lesson_time_id;

        Models.UserLesson currentLesson = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson;

        // 最終講義終了済みの場合.
        if (currentLesson.end_time != -1)
        {
            // With an end time set, the status block is hidden and either the finished text with
            // the result button or the remaining time is shown.
            characterData.SetActive(false);

            // 最終講義の全ステップ終了の場合.
            if (SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.IsFinishLesson())
            {
                lessonInfoArea.lessonTime.text = Localization.Get("SubGame_SlotDetail_Carriculum_Finish");
                this.SetVisibleGoResultButton(true);
            }
            else
            {
                // 次の講義時間を表示する.
                long time = currentLesson.RemainingTime;
                // Seconds are split into h:m:s: 3725 gives 1 hour, then 125 / 60 = 2 minutes and
                // 125 % 60 = 5 seconds.
                long hour = time / 3600;
                long min = (time % 3600) / 60;
                long sec = (time % 3600) % 60;

                lessonInfoArea.lessonTime.text = String.Format(Localization.Get("SubGame_SlotDetail_Carriculum_Running"), hour, min, sec);
            }
        }
        // レッスン時間が決まっている場合.（講義開始前）.
        else if (carriculumID != -1)
        {
            // キャラクター情報を表示する.
            characterData.SetActive(true);

            Models.MasterData_Lesson masterCarriculumTime = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.MasterLesson;
            if (masterCarriculumTime != null)
            {
                // Finds the chosen lesson time among the cached lesson's times and shows its
                // length in the ready format.
                int carriculumTime = masterCarriculumTime.LessonTimes.ToList().Find(x => x.lesson_time_id == carriculumID).lesson_time;
                lessonInfoArea.lessonTime.text = String.Format(Localization.Get("SubGame_SlotDetail_Carriculum_Ready"), carriculumTime);
            }
        }
    }

    /// <summary>
    /// Slotスロットからのアニメモデルの表示・非表示の設定.
    /// </summary>
    public void SetCharacterModelVisible(bool visible)
    {
        // Hiding always goes through; showing needs AbleToSetVisibleModel, so a menu that cleared
        // the flag cannot bring the model back through focus changes.
        if (AbleToSetVisibleModel || !visible)
        {
            characterController.SetActiveAllModels(visible);
        }
    }

    /// <summary>
    /// Id whose models and status are shown now; -1 means none, so the first refresh after
    /// Deactivate rebuilds.
    /// </summary>
    private int currentCharacterID = -1;
    public void RefreshCharacterInfo()
    {
        // 選択されているキャラクターIDを取得する
        int characterID = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.user_character_id;
        // Nothing happens when no character is chosen or the chosen one is already shown, so
        // repeated events do not reload models.
        if (characterID != -1 && currentCharacterID != characterID)
        {
            currentCharacterID = characterID;

            // 現在配置してあるモデルを破棄する.
            characterController.DestroyAllModels();

            // レッスン中の場合.
            if (SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.IsDuringLesson())
            {
                characterController.SetVisibleDuringLessonBG(true);

                // ユーザーキャラクターIDを生徒IDとして生徒モデルを表示する.（生徒モデルの配置を行う）.
                Models.UserCharacter currentCharacter = MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Find(x => x.id == characterID);
                // An id missing from the user's characters leaves the status block and student
                // untouched, and only the teacher is shown.
                if (currentCharacter != null)
                {
                    this.SetCard(currentCharacter);
                    this.SetText(currentCharacter);
                    this.characterData.SetActive(true);
                    // The student model gets the in-lesson flag; the teacher is added below unless
                    // the lesson's teacher is the student's own character, so that character is
                    // not shown twice.
                    characterController.ViewStudentModel(currentCharacter.character_id, true);
                }

                // 先生IDと生徒IDが違う場合.
                if (currentCharacter == null || SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.MasterLesson.teacher_id != currentCharacter.character_id)
                {
                    // レッスンにセットされている先生の先生モデルを表示する.（先生モデルの配置を行う）.
                    characterController.ViewTeacherModel(SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.MasterLesson.teacher_id, true);
                }
                //レッスン中ではない場合.
            }
            else
            {
                // Outside a lesson the lesson background is hidden and only the student is shown,
                // without the in-lesson flag.
                characterController.SetVisibleDuringLessonBG(false);

                // ユーザーキャラクターの生徒IDを生徒IDとして生徒モデルを表示する.（生徒モデルの配置は出撃画面）.
                Models.UserCharacter currentCharacter = MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Find(x => x.id == characterID);
                if (currentCharacter != null)
                {
                    this.SetCard(currentCharacter);
                    this.SetText(currentCharacter);
                    this.characterData.SetActive(true);
                    characterController.ViewStudentModel(currentCharacter.character_id, false);
                }
            }
        }
    }


    /// <summary>
    /// Runs every frame while the current lesson is running: it redraws the remaining time, and
    /// once that is zero or less it marks the lesson finished locally and offers the result button.
    /// </summary>
    private void LateUpdate()
    {
        // レッスン中の場合.残り時間を表示させるように.
        if (SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson != null
            && SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.IsDuringLesson())
        {
            // 残り時間を表示する.
            long time = SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.RemainingTime;
            long hour = time / 3600;
            long min = (time % 3600) / 60;
            long sec = (time % 3600) % 60;

            lessonInfoArea.lessonTime.text = String.Format(Localization.Get("SubGame_SlotDetail_Carriculum_Running"), hour, min, sec);

            // 値が0以下になった場合.
            if (SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.RemainingTime <= 0)
            {
                // ローカルでレッスン終了をセットする.
                SimpleSingleton<SubGameManager>.GetInstance.LessonFinish_Local(SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson);
                // 残り時間を表示する.
                lessonInfoArea.lessonTime.text = Localization.Get("SubGame_SlotDetail_Carriculum_Finish");
                // リザルトへの進行ボタンを活性状態にする.
                SetVisibleGoResultButton(true);
            }
        }
    }


    public void SetVisibleNextButton(bool visible)
    {
        this.buttonArea.nextButton.gameObject.SetActive(visible);
    }

    public void SetVisibleGoResultButton(bool visible)
    {
        this.buttonArea.goResultButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// The event handlers call this with false before deciding which button to show again.
    /// </summary>
    public void SetVisivleAllButton(bool visible)
    {
        this.SetVisibleNextButton(visible);
        this.SetVisibleGoResultButton(visible);
    }

    /// <summary>
    /// Moves on to time selection: the flags keep the coming focus loss from hiding the model and
    /// stop later focus gains from showing it, and following stops before the menu is replaced.
    /// </summary>
    public void OnTap_NextButton()
    {
        // LoseFocusを無視（キャラクター選択画面からの遷移）.
        IgnoreLoseFocus = true;

        // Slotからのキャラクターの表示不可の設定.
        AbleToSetVisibleModel = false;

        // フォローを解除する.
        this.UnSetFollowTF();

        this.SetVisibleNextButton(false);
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SubGame_TimeSelection);
    }


    public void SetCurrentSelection(SelectionState state)
    {
        this.currentSelectionState = state;
    }


    private void SetFollowTF()
    {
        // With no matching pair, the follow target is left as it was.
        if (followTFPairList.Exists(x => x.selectionState == currentSelectionState))
        {
            this.GetComponent<FollowTransform>().SetTarget(followTFPairList.Find(x => x.selectionState == currentSelectionState).targetTF);
        }
    }


    private void UnSetFollowTF()
    {
        this.GetComponent<FollowTransform>().UnsetTarget();
    }

    /// <summary>
    /// レッスンを開始する.
    /// </summary>
    public void OnTap_LessonStartButton()
    {
        Action onSuccess = () =>
        {
            SimpleSingleton<SubGameManager>.GetInstance.ReturnSlotSelectionForce();
        };

        Action onFailure = () =>
        {
            DialogManager.OpenDialog_OK(Localization.Get("SubGame_SlotDetail_CarriculumSelectionError"));
        };

        Action yesAction = () =>
        {
            // レッスンを開始する.
            SimpleSingleton<SubGameManager>.GetInstance.LessonStart(onSuccess, onFailure);
        };

        // The confirmation shows the chosen lesson time; only Yes starts the lesson. Success
        // forces the return to slot selection, and failure opens an error dialog.
        Models.MasterData_LessonTime masterLessonTime = MonoSingleton<WebModelData>.GetInstance.MasterData.LessonTimes.GetLessonTimeForLessonTimeID(SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.lesson_time_id);

        string message = String.Format(Localization.Get("SubGame_SlotDetail_CarriculumConfirmation"), masterLessonTime.lesson_time);

        DialogManager.OpenDialog_YESNO(message, yesAction);

    }

    /// <summary>
    /// リザルトへの遷移.
    /// </summary>
    public void OnTap_GoResultButton()
    {
        Action onSuccess = () =>
        {
            // Forcing the count to 1 makes the next Deactivate take it to 0 and hide the panel,
            // however many activations were outstanding.
            referenceCount = 1;            // バトルへの遷移コルーチンからの呼び出しができないための処置（要仮対応コード）.
            MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
            MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.SubGame_Result);
        };

        Action onFailure = () =>
        {
        };

        // The result menu opens only after the reward request succeeds; on failure nothing
        // happens.
        SimpleSingleton<SubGameManager>.GetInstance.GetReward(onSuccess, onFailure);
    }


    private void ReturnSlotSelectionForce()
    {
        // Run as a coroutine so it can wait for all menus to close.
        StartCoroutine(ReturnSlotSelectionForce_IE());
    }

    private IEnumerator ReturnSlotSelectionForce_IE()
    {
        // Zeroing before Deactivate makes that call hide the panel. Zeroing again after the menus
        // close means the count is zero when slot selection opens.
        referenceCount = 0;
        this.Deactivate();
        yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
        referenceCount = 0;
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.SubGame_SlotSelection);
    }

    /// <summary>
    /// コモンエリアのBackボタンイベント.
    /// </summary>
    public void BackButtonEvent()
    {
        // ImmediateInitializeで真にする必要があるため.
        AbleToSetVisibleModel = false;

        // Going back from character or item selection follows that state's target again; going
        // back from time selection sets IgnoreLoseFocus and stops following, as OnTap_NextButton
        // does.
        if (currentSelectionState == SelectionState.CharacterSelection)
        {
            this.SetFollowTF();
        }
        else if (currentSelectionState == SelectionState.TimeSelection)
        {
            // LoseFocusを無視（講義時間選択画面からの遷移）.
            IgnoreLoseFocus = true;

            // フォローを外す.
            this.UnSetFollowTF();
        }
        else if (currentSelectionState == SelectionState.ItemSelection)
        {
            this.SetFollowTF();
        }
    }

    #region サブカードとキャラクター情報表示.
    /// <summary>
    /// Takes the widget references from the instantiated status controller, so SetText and SetCard
    /// write into that instance; characterData must exist first, as Awake ensures.
    /// </summary>
    private void SettingData()
    {
        MainUI_CharacterStatusSettingController statusSetting = characterData.GetComponent<MainUI_CharacterStatusSettingController>();

        characterStatusText = new CharacterStatusText();
        characterStatusText.CharacterName = statusSetting.characterStatusText.CharacterName;
        characterStatusText.CharacterRuby = statusSetting.characterStatusText.CharacterRuby;
        characterStatusText.level = statusSetting.characterStatusText.level;
        characterStatusText.exp = statusSetting.characterStatusText.exp;
        characterStatusText.gauge = statusSetting.characterStatusText.gauge;
        characterStatusText.bonusHP = statusSetting.characterStatusText.bonusHP;
        characterStatusText.bonusCRT = statusSetting.characterStatusText.bonusCRT;
        characterStatusText.bonusATK = statusSetting.characterStatusText.bonusATK;
        characterStatusText.bonusDEF = statusSetting.characterStatusText.bonusDEF;
        characterStatusText.ExpUntilNextContainer = statusSetting.characterStatusText.ExpUntilNextContainer;
        characterStatusText.MaxLevelContainer = statusSetting.characterStatusText.MaxLevelContainer;

        subCardList = new List<MainUI_CharacterStatusSettingController.SubCard>(statusSetting.subCardList);
    }

    private void SetText(Models.UserCharacter character)
    {
        characterStatusText.CharacterName.text = character.Character.name;
        characterStatusText.CharacterRuby.text = character.Character.name_ruby;

        characterStatusText.level.text = character.level.ToString();

        characterStatusText.exp.text = String.Format(Localization.Get("CharacterStatus_Exp"), character.ExpUntilNextLevel);
        characterStatusText.bonusHP.text = String.Format(Localization.Get("CharacterStatus_BonusHP"), character.CharacterLevel.bonus_hp);
        characterStatusText.bonusCRT.text = String.Format(Localization.Get("CharacterStatus_BonusCRT"), character.CharacterLevel.bonus_sp);
        characterStatusText.bonusATK.text = String.Format(Localization.Get("CharacterStatus_BonusATK"), character.CharacterLevel.bonus_atk);
        characterStatusText.bonusDEF.text = String.Format(Localization.Get("CharacterStatus_BonusDEF"), character.CharacterLevel.bonus_def);

        characterStatusText.gauge.SetValue(character.ExpRatio);

        // At max level the next-level experience block is swapped for the max level block.
        characterStatusText.ExpUntilNextContainer.SetActiveSafe(!character.IsMaxLevel);
        characterStatusText.MaxLevelContainer.SetActiveSafe(character.IsMaxLevel);
    }

    private void SetCard(Models.UserCharacter character)
    {
        // Three sub card slots are handled: the first sub_card_num are unlocked and the rest
        // locked, so 2 unlocks slots 0 and 1 and locks slot 2. subCardList needs at least three
        // items.
        for (int i = 0; i < 3; i++)
        {
            if (i < character.CharacterLevel.sub_card_num)
            {
                subCardList[i].Unlock();
            }
            else
            {
                subCardList[i].Lock();
            }
        }

    }
    #endregion
}
