/*
 * Runs the first battle tutorial as one long coroutine once the battle phase starts. It locks
 * every player ability, then for each lesson shows dialogs, unlocks the ability being taught and
 * waits for the player to use it. The movement and attack waits end only when outside code calls
 * ReceivedEnd_Move or ReceivedEnd_Attack, while the dodge and skill waits poll the player entity's
 * controllers. CurrentAction records the active lesson. The time scale is set to 0 while the skill
 * button is shown and during the closing dialogs, and is set back to 1 after each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubTutorial_Battle001 : ABattleTutorialController
{
    #region fields

    readonly static List<TutorialDialog> IntroDialogs;
    readonly static List<TutorialDialog> MoveDialogs;
    readonly static List<TutorialDialog> MoveOutroDialogs;
    readonly static List<TutorialDialog> SwipeDialogs;
    readonly static List<TutorialDialog> SwipeOutroDialogs;
    readonly static List<TutorialDialog> AttackDialogs;
    readonly static List<TutorialDialog> AttackOutroDialogs;
    readonly static List<TutorialDialog> SkillDialogs;
    readonly static List<TutorialDialog> SkillOutroDialogs;
    /// <summary>
    /// Seconds with no queued command before the input helper is shown; any command resets the
    /// count and hides the helper.
    /// </summary>
    const float TimeBeforeInputHelperDisplay = 1f;

    /// <summary>
    /// Each flag is set true when its wait starts and cleared only by ReceivedEnd_Move or
    /// ReceivedEnd_Attack, so its wait has no other way out.
    /// </summary>
    bool waitForMove = false;
    bool waitForAttack = false;

    #endregion
    #region properties

    /// <summary>
    /// Set at the start of each wait step and never reset, so after the tutorial it still reads
    /// Skill.
    /// </summary>
    public BattleTutorialManager.Actions CurrentAction { get; private set; }

    #endregion
    #region method

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.Battle_001;
    }

    protected IEnumerator WaitForMovement_IE()
    {
        this.CurrentAction = BattleTutorialManager.Actions.Move;
        float timeWithoutInput = 0;
        this.waitForMove = true;

        while (this.waitForMove)
        {
            if (!SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input.Input.CommandController.HasCommand)
            {
                // Time.deltaTime follows Unity's time scale, so at a scale of 0 this counter does
                // not grow and the helper never appears.
                timeWithoutInput += Time.deltaTime;
                // Example: at 60 fps each idle frame adds about 0.0167, so the helper appears on
                // about the 61st idle frame and is requested again on every idle frame after that.
                if (timeWithoutInput > TimeBeforeInputHelperDisplay)
                {
                    SimpleSingleton<TutorialUIController>.GetInstance.DisplayInputHelper(Localization.Get("tutorial_battle001_move_helper"), "UI_TutorialSwipe_slide");
                }
            }
            else
            {
                timeWithoutInput = 0;
                SimpleSingleton<TutorialUIController>.GetInstance.HideInputHelper();
            }

            yield return null;
        }

        // The helper is hidden and input is cleared so commands queued while practising do not run
        // during the following dialogs.
        SimpleSingleton<TutorialUIController>.GetInstance.HideInputHelper();
        this.ResetInput();
    }

    protected IEnumerator WaitForDodge()
    {
        this.CurrentAction = BattleTutorialManager.Actions.Swipe;

        EntityDodgeController dodgeController = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.DodgeController;
        float timeWithoutInput = 0f;

        // This first loop only waits for a dodge to begin, with the same idle-helper logic as the
        // movement wait.
        while (!dodgeController.IsDodging)
        {
            if (!SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input.Input.CommandController.HasCommand)
            {
                timeWithoutInput += Time.deltaTime;
                if (timeWithoutInput > TimeBeforeInputHelperDisplay)
                {
                    SimpleSingleton<TutorialUIController>.GetInstance.DisplayInputHelper(Localization.Get("tutorial_battle001_swip_helper"), "UI_TutorialSwipe_flick");
                }
            }
            else
            {
                timeWithoutInput = 0;
                SimpleSingleton<TutorialUIController>.GetInstance.HideInputHelper();
            }

            yield return null;
        }

        SimpleSingleton<TutorialUIController>.GetInstance.HideInputHelper();

        // Input is cleared only after the dodge has finished, so the outro dialog opens once the
        // move has played out.
        while (dodgeController.IsDodging)
            yield return null;

        this.ResetInput();
    }

    protected IEnumerator WaitForAttack()
    {
        this.CurrentAction = BattleTutorialManager.Actions.Attack;
        this.waitForAttack = true;

        // Nothing is polled here; only ReceivedEnd_Attack ends this loop.
        while (this.waitForAttack)
        {
            yield return null;
        }

        this.ResetInput();
    }

    protected IEnumerator WaitForSkill()
    {
        this.CurrentAction = BattleTutorialManager.Actions.Skill;

        // Both conditions are read again every frame: the loop exits only when the current target
        // is in short range and the player is not dodging.
        while (!SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AttackController.IsInShortRange(SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.TargetController.Target) ||
            SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.DodgeController.IsDodging)
        {
            yield return null;
        }

        this.ResetInput();
        // Time is frozen before the skill is unlocked and its button is pointed at, so the fight
        // stays paused while the tap prompt waits.
        MonoSingleton<TimeManager>.GetInstance.SetTimeScale(0f);
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.UnlockSkill();

        // Points at the first skill slot of the current skill set and shows the first SkillDialogs
        // entry until it is tapped.
        yield return this.DisplayTap(SimpleSingleton<BattleUIController>.GetInstance.SkillUIManager.CurrentSkillSet.SkillUIControllers[0].transform, SkillDialogs[0]);

        // Both loops are needed: the first waits for the skill to start, the second for it to end;
        // time runs again for the skill in between.
        while (!SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.SkillController.IsInSkill)
            yield return null;

        MonoSingleton<TimeManager>.GetInstance.SetTimeScale(1f);
        while (SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.SkillController.IsInSkill)
            yield return null;

        this.ResetInput();
    }

    protected override IEnumerator DoTutorial_IE()
    {
        // Input switching is turned off for the whole tutorial, and this coroutine never turns it
        // back on.
        SimpleSingleton<BattleGameManager>.GetInstance.AllowInputSwitch = false;

        // Abilities are locked only once the battle phase has begun.
        while (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
            yield return null;

        // Every ability is locked first, and each is unlocked just before its own lesson;
        // character switching stays locked through the end of this coroutine.
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockMove();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockAttack();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockDodge();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockGuard();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockSkill();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockSwitchCharacter();
        yield return this.DisplayDialogs(IntroDialogs);

        yield return this.DisplayDialogs(MoveDialogs);

        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.UnlockMove();
        yield return base.StartCoroutine(this.WaitForMovement_IE());

        yield return this.DisplayDialogs(MoveOutroDialogs);

        // Movement is locked again so the dodge lesson practises only the swipe; it is unlocked
        // again before the attack dialogs.
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.LockMove();

        yield return this.DisplayDialogs(SwipeDialogs);

        // Dodge and guard are unlocked together and both stay unlocked for the rest of the
        // tutorial.
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.UnlockDodge();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.UnlockGuard();
        yield return base.StartCoroutine(this.WaitForDodge());

        yield return this.DisplayDialogs(SwipeOutroDialogs);

        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.UnlockMove();
        yield return this.DisplayDialogs(AttackDialogs);

        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.AbilityController.UnlockAttack();
        yield return base.StartCoroutine(this.WaitForAttack());

        yield return this.DisplayDialogs(AttackOutroDialogs);

        // WaitForSkill returns with the time scale at 1, after the skill has ended.
        yield return base.StartCoroutine(this.WaitForSkill());
        // Time is frozen again for the outro dialogs (it ran for the skill); it is resumed to 1
        // only after them.
        MonoSingleton<TimeManager>.GetInstance.SetTimeScale(0f);

        yield return this.DisplayDialogs(SkillOutroDialogs);

        MonoSingleton<TimeManager>.GetInstance.SetTimeScale(1f);
    }

    /// <summary>
    /// Calling this when no movement wait is running only clears the flag, because
    /// WaitForMovement_IE sets it true again when it starts.
    /// </summary>
    public void ReceivedEnd_Move()
    {
        this.waitForMove = false;
    }
    /// <summary>
    /// As with movement, a call made before WaitForAttack starts is overwritten when that wait sets
    /// the flag to true.
    /// </summary>
    public void ReceivedEnd_Attack()
    {
        this.waitForAttack = false;
    }

    #endregion

    #region constructor

    /// <summary>
    /// Builds the dialog lists once for the type, and every instance shares them. SkillDialogs must
    /// keep at least one entry because its first item is read directly.
    /// </summary>
    static SubTutorial_Battle001()
    {
        IntroDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_battle001_intro_001", FrameAnchor = TutorialDialog.FrameAnchors.Center },
            new TutorialDialog() { ContentKey = "tutorial_battle001_intro_002", FrameAnchor = TutorialDialog.FrameAnchors.Center },
            new TutorialDialog() { ContentKey = "tutorial_battle001_intro_003", FrameAnchor = TutorialDialog.FrameAnchors.Center },
            new TutorialDialog() { ContentKey = "tutorial_battle001_intro_004", FrameAnchor = TutorialDialog.FrameAnchors.Center },
            new TutorialDialog() { ContentKey = "tutorial_battle001_intro_005", FrameAnchor = TutorialDialog.FrameAnchors.Center }
        };
        MoveDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_battle001_move_001", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            new TutorialDialog() { ContentKey = "tutorial_battle001_move_002", FrameAnchor = TutorialDialog.FrameAnchors.Top }
        };
        // Outro entries also set NaviAnchor to Right; the other entries leave it at its default.
        MoveOutroDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog()
            {
                ContentKey = "tutorial_battle001_move_003",
                FrameAnchor = TutorialDialog.FrameAnchors.Top,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            }
        };
        SwipeDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_battle001_swipe_001", FrameAnchor = TutorialDialog.FrameAnchors.Top }
        };
        SwipeOutroDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog()
            {
                ContentKey = "tutorial_battle001_swipe_002",
                FrameAnchor = TutorialDialog.FrameAnchors.Top,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            }
        };
        AttackDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_battle001_attack_001", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            new TutorialDialog() { ContentKey = "tutorial_battle001_attack_002", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            new TutorialDialog() { ContentKey = "tutorial_battle001_attack_003", FrameAnchor = TutorialDialog.FrameAnchors.Top }
        };
        AttackOutroDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog()
            {
                ContentKey = "tutorial_battle001_attack_004",
                FrameAnchor = TutorialDialog.FrameAnchors.Top,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            }
        };
        SkillDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog() { ContentKey = "tutorial_battle001_skill_001", FrameAnchor = TutorialDialog.FrameAnchors.Top }
        };
        SkillOutroDialogs = new List<TutorialDialog>()
        {
            new TutorialDialog()
            {
                ContentKey = "tutorial_battle001_skill_002",
                FrameAnchor = TutorialDialog.FrameAnchors.Top,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            },
            new TutorialDialog()
            {
                ContentKey = "tutorial_battle001_skill_003",
                FrameAnchor = TutorialDialog.FrameAnchors.Top,
                NaviAnchor = TutorialDialog.NaviAnchors.Right
            }
        };
    }

    #endregion
}
