/*
 * Runs the third battle tutorial. After the battle phase starts, it clears input and shows three
 * dialogs, then waits until ReceiveAction_BossSpawnFinished is called, and finally shows five boss
 * dialogs. During the boss dialogs the battle input type is forced to Manual, and the earlier
 * value is put back afterwards.
 */
using System.Collections;
using System.Collections.Generic;

public class SubTutorial_Battle003 : ABattleTutorialController
{
    #region fields

    readonly static List<TutorialDialog> InputModelDialogs;
    readonly static List<TutorialDialog> BossDialogs;
    private bool waitForBoss = false;

    #endregion
    #region properties

    public BattleTutorialManager.Actions CurrentAction { get; private set; }

    #endregion
    #region method

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.Battle_003;
    }

    #endregion

    #region action
    
    /// <summary>
    /// A call made before DoTutorial_IE sets the flag to true is overwritten there and lost, and
    /// the boss wait then depends on a later call.
    /// </summary>
    public void ReceiveAction_BossSpawnFinished()
    {
        this.waitForBoss = false;
    }

    #endregion

    #region coroutine

    protected override IEnumerator DoTutorial_IE()
    {
        while (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
        {
            yield return null;
        }

        // Set before the dialogs, so a boss-spawn signal that arrives during them ends the wait.
        this.waitForBoss = true;
        this.ResetInput();
        yield return this.DisplayDialogs(InputModelDialogs);

        // Polled every frame with no timeout; only ReceiveAction_BossSpawnFinished ends it.
        while (this.waitForBoss) 
        {
            yield return null;
        }

        // The current input type is saved so it can be restored after the boss dialogs; if this
        // coroutine is stopped before then, Manual stays in place.
        BattleGameManager.PlayerInputTypes inputType = SimpleSingleton<BattleGameManager>.GetInstance.CurrentInputType;
        SimpleSingleton<BattleGameManager>.GetInstance.CurrentInputType = BattleGameManager.PlayerInputTypes.Manual;

        // Input is cleared again so commands queued during the boss wait do not run under the
        // dialogs.
        this.ResetInput();
        yield return this.DisplayDialogs(BossDialogs);

        SimpleSingleton<BattleGameManager>.GetInstance.CurrentInputType = inputType;
    }

    #endregion

    #region constructor

    static SubTutorial_Battle003()
    {
        InputModelDialogs = new List<TutorialDialog>()
            {
                new TutorialDialog() { ContentKey = "tutorial_battle003_input_001", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle003_input_002", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle003_input_003", FrameAnchor = TutorialDialog.FrameAnchors.Top }
            };
        BossDialogs = new List<TutorialDialog>()
            {
                new TutorialDialog() { ContentKey = "tutorial_battle003_boss_001", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle003_boss_002", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle003_boss_003", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle003_boss_004", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle003_boss_005", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            };
    }

    #endregion
}
