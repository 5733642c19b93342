/*
 * Runs a battle as a coroutine-driven state machine. Awake maps each States value to one of this
 * class's iterator methods and starts BattlePhases, which on each pass copies NextState into
 * CurrentState, raises OnChangePhase and runs that phase's coroutine to completion. Phases and the
 * public setters (SetWin, SetLose, SetMapSwitch, PlayGameMovie, SetContinue, SetContinueCancel)
 * only write NextState. The flags isInBattle and isWaitingForContinue release the Battle and
 * AskForContinue phases, which otherwise wait indefinitely. In online play, NetworkManager RPC
 * actions fill the ready lists used for map syncing, and win, lose and continue actions are
 * accepted only when the master client sends them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SRF;

public class BattlePhaseManager : SimpleSingleton<BattlePhaseManager>
{
    /// <summary>
    /// Set once by StopBattle and stays Unknown until then. In Outro, the two cancel values skip
    /// QuestEndAPI, and every result other than Win is broadcast to other players as EndQuest_Lose.
    /// </summary>
    public enum Results : int
    {
        Unknown,
        Win,
        Lose,
        CancelBattle,
        CancelBattleFromMasterSwitch,
    }

    /// <summary>
    /// The order of these values is not the run order. Each phase picks its successor through
    /// SetNextState, so a typical run is Init, Load, Intro, Save, Battle, then Outro, OutroWin or
    /// OutroLose, and End. QuestEndAPI is registered as a phase, but Outro calls it directly.
    /// </summary>
    public enum States : int
    {
        Init,
        Load,
        Intro,
        Save,
        Battle,
        MapSwitch,
        GameMovie,
        AskForContinue,
        Continue,
        Outro,
        OutroWin,
        OutroLose,
        QuestEndAPI,
        End,
    }

    /// <summary>
    /// Lets StateCoroutines hold method groups, so BattlePhases can create a fresh iterator for a
    /// phase each time it is entered.
    /// </summary>
    private delegate IEnumerator Coroutine();

    public BattleCameraController CameraController;
    public BattleQuestEnder BattleQuestEnder;
    public ContinueController ContinueController;
    public BattleVictoryAnimationController VictoryController;

    /// <summary>
    /// The Battle phase loops while this is true. SetMapSwitch, StopBattle, SetContinue and
    /// PlayGameMovie clear it, after or alongside setting NextState, to let the phase finish.
    /// </summary>
    private bool isInBattle = false;
    /// <summary>
    /// AskForContinue waits on this. Only SetContinue and SetContinueCancel clear it, and both have
    /// already chosen the next phase when they do.
    /// </summary>
    private bool isWaitingForContinue = false;

    public States CurrentState { get; private set; }
    public States NextState { get; private set; }
    public Results Result { get; private set; }

    /// <summary>
    /// Unlike the private isInBattle flag, this is true only while the Battle phase is running and
    /// no other phase has been queued.
    /// </summary>
    public bool IsInBattle
    {
        get { return this.CurrentState == States.Battle && this.NextState == States.Battle; }
    }

    public event Action<States> OnChangePhase = null;

    /// <summary>
    /// Seconds, built up from Time.deltaTime inside WaitForOnlinePlayers, before the master drops
    /// players who are not ready or a non-master reports that the master has left.
    /// </summary>
    private const float OnlineTimeOut = 30.0f;

    private Dictionary<int, Coroutine> StateCoroutines = new Dictionary<int, Coroutine>();
    private List<PhotonPlayer> ONLINE_ReadyPlayers = new List<PhotonPlayer>();
    private List<PhotonPlayer> ONLINE_FullReadyPlayers = new List<PhotonPlayer>();
    /// <summary>
    /// Set to true at the start of every LoadMapAndSync. It is cleared only when
    /// FROMMASTER_StartEnemyLoading arrives, which is sent to all players including the master
    /// itself.
    /// </summary>
    private bool isLoadingLocked = true;

    /// <summary>
    /// Stored by PlayGameMovie and nulled by GameMovie after playback, so a movie plays once per
    /// request.
    /// </summary>
    private CameraAnimation NextAnim;
    private Transform NextAnimTarget;

    /// <summary>
    /// Update phases during battle
    /// </summary>
    /// <param name="state"></param>
    private void SetNextState(States state)
    {
        this.NextState = state;
    }

    #region Behaviour

    /// <summary>
    /// Every States value gets an entry here before BattlePhases starts, because the loop looks up
    /// the current state without checking. Dictionary.Add would throw if a state were registered
    /// twice.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.Result = Results.Unknown;

        this.StateCoroutines.Add((int)States.Init     , this.Init);
        this.StateCoroutines.Add((int)States.Load     , this.Load);
        this.StateCoroutines.Add((int)States.Intro    , this.Intro);
        this.StateCoroutines.Add((int)States.Save     , this.Save);
        this.StateCoroutines.Add((int)States.Battle   , this.Battle);
        this.StateCoroutines.Add((int)States.GameMovie, this.GameMovie);
        this.StateCoroutines.Add((int)States.MapSwitch, this.SwitchMap);
        this.StateCoroutines.Add((int)States.AskForContinue, this.AskForContinue);
        this.StateCoroutines.Add((int)States.Continue       , this.Continue);
        this.StateCoroutines.Add((int)States.Outro    , this.Outro);
        this.StateCoroutines.Add((int)States.OutroWin , this.OutroWin);
        this.StateCoroutines.Add((int)States.OutroLose, this.OutroLose);
        this.StateCoroutines.Add((int)States.QuestEndAPI, this.QuestEndAPI);
        this.StateCoroutines.Add((int)States.End      , this.End);

        this.CurrentState = States.Init;

        // BattlePhases copies NextState into CurrentState before running anything, so this makes
        // Init the first phase to run.
        this.SetNextState(States.Init);
        this.StartCoroutine(this.BattlePhases());
    }

    private void OnEnable()
    {
        NetworkManager.GetInstance.OnReceiveRPCAction += this.OnReceiveRPCAction;
        NetworkManager.GetInstance.OnPhotonPlayerDisconnectedAction += this.OnPhotonPlayerDisconnected;
    }

    private void OnDisable()
    {
        // Checks HasInstance before unsubscribing from NetworkManager's events.
        if (NetworkManager.HasInstance())
        {
            NetworkManager.GetInstance.OnReceiveRPCAction -= this.OnReceiveRPCAction;
            NetworkManager.GetInstance.OnPhotonPlayerDisconnectedAction -= this.OnPhotonPlayerDisconnected;
        }
    }
    #endregion

    #region Network
    /// <summary>
    /// Only the BattleMapReady list is pruned here. The BattleMapStart list keeps any entry the
    /// player already added.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (this.ONLINE_ReadyPlayers.Contains(player))
        {
            this.ONLINE_ReadyPlayers.Remove(player);
        }
    }

    private void OnReceiveRPCAction(PhotonPlayer from, NetworkManager.GenericActionIDs actionID)
    {
        if (actionID == NetworkManager.GenericActionIDs.BattleMapReady)
        {
            // Each received action adds one entry, with no duplicate check. WaitForOnlinePlayers
            // compares the list's count with the room's player count.
            this.ONLINE_ReadyPlayers.Add(from);
        }
        else if (actionID == NetworkManager.GenericActionIDs.BattleMapStart)
        {
            this.ONLINE_FullReadyPlayers.Add(from);
        }
        else if (actionID == NetworkManager.GenericActionIDs.BattleMapSwitchStart)
        {
            // Accepted from any sender. SetMapSwitch still ignores it on the last map.
            this.SetMapSwitch();
        }
        else if (actionID == NetworkManager.GenericActionIDs.EndQuest_Win)
        {
            // Results and continues from non-master senders, or from a null sender, are ignored.
            if (from != null && from.isMasterClient)
            {
                this.SetWin();
            }
        }
        else if (actionID == NetworkManager.GenericActionIDs.EndQuest_Lose)
        {
            if (from != null && from.isMasterClient)
            {
                this.SetLose();
            }
        }
        else if (actionID == NetworkManager.GenericActionIDs.Continue)
        {
            if (from != null && from.isMasterClient)
            {
                this.SetContinue();
            }
        }
        else if (actionID == NetworkManager.GenericActionIDs.FROMMASTER_StartEnemyLoading)
        {
            // Releases the non-master wait in LoadMapAndSync, and the master's own wait after it
            // broadcasts this action.
            this.isLoadingLocked = false;
        }
    }
    #endregion

    /// <summary>
    /// The UI is hidden before the map sync so it stays invisible until the Battle phase shows it.
    /// The transition opened here is closed only after the sync completes and the camera is reset.
    /// </summary>
    private IEnumerator Init()
    {
        ScreenManager.GetInstance.LaunchTransition(true);

        while (!BattleMapLoader.GetInstance.IsLoaded) // Waiting for BattleMapLoader to be started
            yield return null;
        while (!BattleUIController.HasInstance()) // Waiting for BattleUIController to be started
            yield return null;

        BattleUIController.GetInstance.SetUIVisible(false);

        yield return this.LoadMapAndSync();

        this.CameraController.ResetCamera();

        ScreenManager.GetInstance.LaunchTransition(false);

        this.SetNextState(States.Load);
    }

    private IEnumerator Load()
    {
        // Restores in-game progress from the save once. The flag is cleared so a later Load pass
        // does not restore it again.
        if (WebModelData.GetInstance.CurrentQuestModel.Data.IsLoadFromSave)
        {
            SaveManager.GetInstance.DoInGameLoadProcess();
            WebModelData.GetInstance.CurrentQuestModel.Data.IsLoadFromSave = false;
        }

        this.SetNextState(States.Intro);
        yield break;
    }

    /// <summary>
    /// The camera animation only starts when a local player exists. It runs at the same time as the
    /// cut-in. When cameraRoutine is null, yielding it just waits one frame.
    /// </summary>
    private IEnumerator Intro()
    {
        //BGM
        BattleMapLoader.GetInstance.PlayMapBGM();

        //Animation
        UnityEngine.Coroutine cameraRoutine = null;
        if (PlayerManager.GetInstance.MyPlayer != null)
        {
            PlayerManager.GetInstance.MyPlayer.Entity.VoiceController.SetBattleVoice(1);
            CameraAnimation clip = null;
            if (PlayerManager.GetInstance.MyPlayer.Entity.ModelLoader.ModelInfos.ModelCameraInfos != null)
            {
                clip = PlayerManager.GetInstance.MyPlayer.Entity.ModelLoader.ModelInfos.ModelCameraInfos.IntroClip;
            }
            Transform target = PlayerManager.GetInstance.MyPlayer.Entity.LocalTransform;
            cameraRoutine = BattleCameraController.GetInstance.PlayAnimation(CameraBehaviour_Animation.AnimationTypes.Intro, clip, target);
        }

        //Fade in
        yield return SimpleSingleton<BattleCutInManager>.GetInstance.PlayCutIn(BattleCutInManager.BattleCutIns.Intro);
        yield return cameraRoutine;
        this.SetNextState(States.Save);
    }

    /// <summary>
    /// Resumes the network queue, then, only when connected, waits for world loading, broadcasts
    /// actionID and polls until readyPlayers holds as many entries as the room has players. For
    /// example, 2 entries in a 3-player room keeps it waiting. After OnlineTimeOut, the master
    /// closes the connection of every player not yet in the list, on each frame. A non-master whose
    /// list lacks the master fires an error and sets forceWait, which keeps the loop running
    /// whatever the count.
    /// </summary>
    private IEnumerator WaitForOnlinePlayers(NetworkManager.GenericActionIDs actionID, List<PhotonPlayer> readyPlayers)
    {
        NetworkManager.GetInstance.QueueController.SetQueueRunning(true);

        if (NetworkManager.IsConnected)
        {
            DialogManager.OpenDialog_LoadingIcon();

            while (WorldManager.GetInstance.LoadingLockCount > 0)
                yield return null;

            // AllViaServer makes the local client receive its own action too, so it adds itself to
            // readyPlayers through OnReceiveRPCAction.
            NetworkManager.GetInstance.SendRPCAction(actionID, PhotonTargets.AllViaServer);

            float timer = 0.0f;
            bool forceWait = false;

            while ((PhotonNetwork.inRoom && readyPlayers.Count < PhotonNetwork.room.playerCount) || forceWait)
            {
                timer += Time.deltaTime;

                if (NetworkManager.IsMasterClient)
                {
                    if (timer >= OnlineTimeOut)
                    {
                        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                        {
                            if (PhotonNetwork.playerList[i] != null && !readyPlayers.Contains(PhotonNetwork.playerList[i]))
                            {
                                PhotonNetwork.CloseConnection(PhotonNetwork.playerList[i]);
                            }
                        }
                    }
                }
                else if (!readyPlayers.Exists(x => x.isMasterClient))
                {
                    if (timer >= OnlineTimeOut)
                    {
                        string error = Localization.Get("ERROR_PHOTON_MASTERCLIENT_LEFT");
                        NetworkManager.GetInstance.FireErrorEvent(error);
                        forceWait = true;
                    }
                }

                yield return null;
            }
            DialogManager.CloseDialog_LoadingIcon();
        }
        // Runs even when offline, so entries never carry over into the next sync.
        readyPlayers.Clear();
    }

    /// <summary>
    /// Only a client that is master and has not taken over as master saves. Every client still
    /// moves on to Battle.
    /// </summary>
    private IEnumerator Save()
    {
        if (NetworkManager.IsMasterClient && !BattleNetworkManager.GetInstance.ChangedMasterClient)
        {
            SaveManager.GetInstance.DoSaveProcess();
        }
        this.SetNextState(States.Battle);
        yield break;
    }

    /// <summary>
    /// Shows the battle UI and waits for a setter to clear isInBattle. The time scale is reset to 1
    /// on the way out, in case it was changed during the fight.
    /// </summary>
    private IEnumerator Battle()
    {
        this.isInBattle = true;

        BattleUIController.GetInstance.SetUIVisible(true);

        while (this.isInBattle)
            yield return null;

        TimeManager.GetInstance.SetTimeScale(1.0f, 0.0f);
    }

    /// <summary>
    /// On the last map, nothing is reloaded and the phase goes straight to Save. Otherwise it
    /// pauses the network queue and time, clears enemies, loads the next map, syncs with the other
    /// players, restores time and music, and resets the camera. After Save, the Battle phase
    /// follows.
    /// </summary>
    private IEnumerator SwitchMap()
    {
        if (!BattleMapLoader.GetInstance.IsOnLastMap)
        {
            // The queue is resumed by WaitForOnlinePlayers inside LoadMapAndSync.
            NetworkManager.GetInstance.QueueController.SetQueueRunning(false);

            // Fade out
            yield return ScreenManager.GetInstance.LaunchTransition(true);

            //pause timescale
            TimeManager.GetInstance.SetTimeScale(0.0f, 0.0f);

            // Clear previous enemies
            EnemyManager.GetInstance.Clear();

            // Change Map
            yield return BattleMapLoader.GetInstance.GoToNextMap();

            yield return this.LoadMapAndSync();

            TimeManager.GetInstance.SetTimeScale(1.0f, 0.0f);

            // Fade in
            ScreenManager.GetInstance.LaunchTransition(false);

            BattleMapLoader.GetInstance.PlayMapBGM();
            yield return null;

            this.CameraController.ResetCamera();
        }
        this.SetNextState(States.Save);
    }

    /// <summary>
    /// Two-round handshake. All clients first report BattleMapReady. The master then preloads and
    /// spawns enemies and unlocks the others with FROMMASTER_StartEnemyLoading, while non-masters
    /// wait for that unlock before doing the same. Finally everyone waits for world loading and
    /// reports BattleMapStart.
    /// </summary>
    private IEnumerator LoadMapAndSync()
    {
        DialogManager.OpenDialog_LoadingIcon();

        // Reset on every call so an unlock from a previous map cannot let non-masters start enemy
        // loading early.
        this.isLoadingLocked = true;

        yield return this.StartCoroutine(this.WaitForOnlinePlayers(NetworkManager.GenericActionIDs.BattleMapReady, this.ONLINE_ReadyPlayers));

        if (!NetworkManager.IsMasterClient)
        {
            while (this.isLoadingLocked == true)
                yield return null;
        }

        // Preload Enemies
        yield return EnemyManager.GetInstance.PreloadEnemies_IE();

        // Spawn enemies
        EnemyManager.GetInstance.SpawnInitEnemies();

        // unlock slaves
        if (PhotonNetwork.inRoom)
        {
            if (NetworkManager.IsMasterClient)
            {
                NetworkManager.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMMASTER_StartEnemyLoading, PhotonTargets.AllViaServer);

                // The master waits for its own AllViaServer broadcast to return before going on.
                while (this.isLoadingLocked == true)
                    yield return null;
            }
        }

        // wait until level is loaded
        while (WorldManager.GetInstance.LoadingLockCount > 0)
            yield return null;

        yield return this.StartCoroutine(this.WaitForOnlinePlayers(NetworkManager.GenericActionIDs.BattleMapStart, this.ONLINE_FullReadyPlayers));

        DialogManager.CloseDialog_LoadingIcon();
    }

    /// <summary>
    /// Hides the UI while the Boss camera animation plays, then restores it. When no animation is
    /// stored, it returns to Battle at once.
    /// </summary>
    private IEnumerator GameMovie()
    {
        if (this.NextAnim != null)
        {
            BattleUIController.GetInstance.SetUIVisible(false);

            UnityEngine.Coroutine cameraRoutine = BattleCameraController.GetInstance.PlayAnimation(CameraBehaviour_Animation.AnimationTypes.Boss, this.NextAnim, this.NextAnimTarget);
            yield return cameraRoutine;

            BattleUIController.GetInstance.SetUIVisible(true);

            this.NextAnim = null;
            this.NextAnimTarget = null;
        }

        this.SetNextState(States.Battle);
        yield break;
    }

    /// <summary>
    /// Invalidates the save before opening the continue dialog. The loop ends only through
    /// SetContinue or SetContinueCancel.
    /// </summary>
    private IEnumerator AskForContinue()
    {
        this.isWaitingForContinue = true;
        SaveManager.GetInstance.InvalidateSave();

        this.ContinueController.Open();
        while(this.isWaitingForContinue == true)
            yield return null;

        yield break;
    }

    /// <summary>
    /// Respawns every local deck and counts the continue, then waits two frames before returning to
    /// Battle.
    /// </summary>
    private IEnumerator Continue()
    {
        if (PlayerManager.GetInstance.MyPlayer != null)
        {
            PlayerManager.GetInstance.MyPlayer.Entity.VoiceController.SetBattleVoice(12);
        }

        SaveManager.GetInstance.ValidateSave();
        for (int i = 0; i < PlayerManager.GetInstance.LocalDecks.Count; i++)
            PlayerManager.GetInstance.LocalDecks[i].Respawn();
        BattleStatisticsManager.GetInstance.AddContinueUsed();

        yield return null;
        yield return null;

        this.SetNextState(States.Battle);
        yield break;
    }

    /// <summary>
    /// The master sends the result as a buffered RPC to the other players. Non-masters leave the
    /// room instead.
    /// </summary>
    private IEnumerator Outro()
    {
        BattleMapLoader.GetInstance.StopMapBGM();

        if (PhotonNetwork.inRoom)
        {
            if (NetworkManager.IsMasterClient)
            {
                // Send to all players
                NetworkManager.GenericActionIDs actionID = NetworkManager.GenericActionIDs.EndQuest_Lose;
                if (this.Result == Results.Win)
                {
                    actionID = NetworkManager.GenericActionIDs.EndQuest_Win;
                }
                else if(this.Result == Results.Lose)
                {
                    actionID = NetworkManager.GenericActionIDs.EndQuest_Lose;
                }

                NetworkManager.GetInstance.SendRPCAction(actionID, PhotonTargets.OthersBuffered);
            }
            else
            {
                NetworkManager.LeaveRoomAndDisconnect();
            }
        }

        if (this.Result != Results.CancelBattle && this.Result != Results.CancelBattleFromMasterSwitch)
        {
            // Run as a nested coroutine here rather than as its own phase, so the quest-end
            // request finishes before the result phase is chosen.
            yield return this.StartCoroutine(this.QuestEndAPI());
        }

        if (this.Result == Results.Lose)
        {
            this.SetNextState(States.OutroLose);
        }
        else if (this.Result == Results.Win)
        {
            this.SetNextState(States.OutroWin);
        }
        else
        {
            this.SetNextState(States.End);
        }
    }

    /// <summary>
    /// The victory animation can be cut short by a left mouse click. With no VictoryController,
    /// only the cut-in plays.
    /// </summary>
    private IEnumerator OutroWin()
    {
        // Cut-in
        yield return BattleCutInManager.GetInstance.PlayCutIn(BattleCutInManager.BattleCutIns.Win);

        if (this.VictoryController != null)
        {
            this.VictoryController.LaunchVictoryAnimation();
            while (this.VictoryController.IsInAnimation == true)
            {
                if (Input.GetMouseButtonDown(0))
                    break;
                yield return null;
            }
        }
        this.SetNextState(States.End);
        yield break;
    }

    private IEnumerator OutroLose()
    {
        if (PlayerManager.GetInstance.MyPlayer != null)
        {
            PlayerManager.GetInstance.MyPlayer.Entity.VoiceController.SetBattleVoice(11);
            SoundManager.PlayJingle(Constants.JingleType.Lose);
        }
        yield return BattleCutInManager.GetInstance.PlayCutIn(BattleCutInManager.BattleCutIns.Lose);

        this.SetNextState(States.End);
        yield break;
    }

    /// <summary>
    /// The result is written into the quest data first, because BattleQuestEnder reads it from
    /// there. LaunchQuestEnd returns null if a request is already running, which yields one frame.
    /// The save is cleared whether or not the user is logged in.
    /// </summary>
    private IEnumerator QuestEndAPI()
    {
        if (WebModelData.GetInstance.UserAccount.IsLoggedIn)
        {
            WebModelData.GetInstance.CurrentQuestModel.Data.Result = this.Result;

            yield return this.BattleQuestEnder.LaunchQuestEnd();
        }
        SaveManager.GetInstance.ClearSave();
        yield break;
    }

    /// <summary>
    /// Finishes the current tutorial step if the tutorial is in a battle step, then hands the
    /// result to BattleGameManager to leave the battle.
    /// </summary>
    private IEnumerator End()
    {
        if (!TutorialManager.GetInstance.IsFinished && TutorialManager.GetInstance.IsBattle())
            TutorialManager.GetInstance.SetCurrentStepFinished();

        yield return BattleGameManager.GetInstance.ExitGame(this.Result);

        yield break;
    }

    /// <summary>
    /// The check runs before NextState is copied, so the End phase still runs once and the loop
    /// exits after it. A phase that finishes without changing NextState is simply run again.
    /// </summary>
    private IEnumerator BattlePhases()
    {
        while (this.CurrentState != States.End)
        {
            this.CurrentState = this.NextState;
            if (BattleLogManager.HasInstance())
                BattleLogManager.GetInstance.AddLog("Set battle phase to " + this.CurrentState.ToString(), BattleLogManager.BattleLogTypes.Dev);

            if (this.OnChangePhase != null)
            {
                this.OnChangePhase(this.CurrentState);
            }

            yield return this.StartCoroutine(this.StateCoroutines[(int)this.CurrentState]());
        }
        yield break;
    }

    /// <summary>
    /// Ignored on the last map, so the Battle phase keeps running.
    /// </summary>
    public void SetMapSwitch()
    {
        if (!BattleMapLoader.GetInstance.IsOnLastMap)
        {
            this.isInBattle = false;
            this.SetNextState(States.MapSwitch);
        }
    }

    /// <summary>
    /// Only the original master can offer a continue. For example, with continue_cnt 2 and one
    /// continue used, a loss goes to AskForContinue. Non-masters wait for the master's Continue or
    /// result RPC. Any other case records the participating players and goes to Outro.
    /// </summary>
    private void StopBattle(Results result)
    {
        this.isInBattle = false;

        this.Result = result;

        if (!TutorialManager.GetInstance.IsFinished)
            this.SetNextState(States.Continue);

        //EndBattle
        bool hasContinue = false;
        if (NetworkManager.IsMasterClient && !BattleNetworkManager.GetInstance.ChangedMasterClient)
        {
            if (WebModelData.GetInstance.CurrentQuestModel.SelectedQuest != null)
            {
                int usedCount = (int)BattleStatisticsManager.GetInstance.Statistics.ContinueUsedCount;
                hasContinue = usedCount < WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.continue_cnt;
            }
        }

        if (result == Results.Lose && hasContinue)
        {
            this.SetNextState(States.AskForContinue);
        }
        else
        {
            WebModelData.GetInstance.CurrentQuestModel.Data.ParticipatingPlayers.Clear();
            for (int i = 0; i < PlayerManager.GetInstance.PlayerDecks.Count; i++)
            {
                PlayerDeck deck = PlayerManager.GetInstance.PlayerDecks[i];
                Models.PlayerInfoModel player = deck.PlayerInfoModel;
                if (player != null)
                {
                    if (player.IsMine() || player.IsOnline)
                    {
                        // BattleQuestEnder checks this flag to decide which players are reported
                        // as members.
                        player.WasOnlineOnEnd = true;
                        WebModelData.GetInstance.CurrentQuestModel.Data.ParticipatingPlayers.Add(player);
                    }
                }
            }
            this.SetNextState(States.Outro);
        }
    }

    public void SetWin()
    {
        this.StopBattle(Results.Win);
    }

    public void SetLose()
    {
        this.StopBattle(Results.Lose);
    }

    public void SetBattleCancel()
    {
        this.StopBattle(Results.CancelBattle);
    }

    /// <summary>
    /// The master relays the continue to the others. On receipt, a non-master calls this again but
    /// does not resend, because it is not master.
    /// </summary>
    public void SetContinue()
    {
        if (NetworkManager.IsConnected && NetworkManager.IsMasterClient)
        {
            NetworkManager.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.Continue, PhotonTargets.Others);
        }

        this.isInBattle = false;
        this.isWaitingForContinue = false;
        this.SetNextState(States.Continue);
    }

    /// <summary>
    /// Only moves to Outro, keeping the Lose result already set by StopBattle.
    /// </summary>
    public void SetContinueCancel()
    {
        this.isWaitingForContinue = false;
        this.SetNextState(States.Outro);
    }

    /// <summary>
    /// GameMovie reads the stored animation once the Battle phase exits.
    /// </summary>
    public void PlayGameMovie(CameraAnimation animation, Transform target)
    {
        this.NextAnim = animation;
        this.NextAnimTarget = target;

        this.isInBattle = false;
        this.SetNextState(States.GameMovie);
    }
}
