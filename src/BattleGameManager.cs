/*
 * Holds the battle input mode and runs the battle exit sequence. Awake restores the saved mode,
 * forcing Manual until the tutorial is finished. SetInputType validates, saves and broadcasts
 * every change. ExitGame allows only one exit run, which disconnects, clears the save, waits for
 * the world to be ready, and then loads the result scene on a win or the refresh scene otherwise.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleGameManager : SimpleSingleton<BattleGameManager>
{
    public enum PlayerInputTypes
    {
        /// <summary>
        /// BEGIN and END only bound the range; SetInputType accepts values strictly between them.
        /// </summary>
        BEGIN = 0,
        Manual = 1,
        SemiAuto,
        Auto,
        END
    }

    public event System.Action<PlayerInputTypes> OnSwitchPlayerInputType;

    public bool IsExiting
    {
        get;
        private set;
    }

	public bool AllowInputSwitch = true;

    public PlayerInputTypes CurrentInputType = PlayerInputTypes.Manual;

    protected override void Awake()
    {
        base.Awake();

        int inputMode = PlayerPrefsHelper.GetBattleInputMode();
        if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            // 1 is Manual.
            inputMode = 1;
        }
        SetInputType(inputMode);

        InputManager.AllowMultiTouch(true);
    }

    protected override void OnDestroy()
	{
        InputManager.AllowMultiTouch(false);
    }

    void SetInputType(int newType)
	{
        // Out-of-range values fall back to Manual. Switching from Auto gives 3 + 1 = 4, which is
        // END, so the mode cycles Manual, SemiAuto, Auto, Manual.
        if (newType > 0 && newType < (int)PlayerInputTypes.END)
        {
            CurrentInputType = (PlayerInputTypes)newType;
        }
        else
        {
            CurrentInputType = PlayerInputTypes.Manual;
        }

        // Written back every time, so an invalid stored value gets replaced.
        PlayerPrefsHelper.SetBattleInputMode((int)CurrentInputType);

        if (OnSwitchPlayerInputType != null)
        {
            OnSwitchPlayerInputType(CurrentInputType);
        }
    }

	public void SwitchToNextInputType()
	{
        if (!AllowInputSwitch)
        {
            return;
        }

        SetInputType((int)CurrentInputType + 1);
    }

    /// ///////

    public Coroutine ExitGame(BattlePhaseManager.Results result)
    {
        if (!IsExiting)
        {
            return StartCoroutine(ExitGame_IE(result));
        }

        return null;
    }

    IEnumerator ExitGame_IE(BattlePhaseManager.Results result)
    {
        // Set before the first yield, so a second ExitGame call during the disconnect returns
        // null.
        IsExiting = true;

        yield return NetworkManager.FullDisconnect();
        SimpleSingleton<SaveManager>.GetInstance.ClearSave();

        var nextScene = "RefreshAPIScene";
        if (result == BattlePhaseManager.Results.Win)
        {
            nextScene = "BattleResultScene";
        }

        while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
        {
            yield return null;
        }

        WorldManager.LoadLevel(nextScene, true);
    }
}
