/*
 * Turns action-panel gestures into entity commands, or in auto battle queues attacks by itself. A
 * tap shorter than MaxTimeForClick becomes an attack, dodge or guard, depending on drag distance
 * and the model's abilities. A drag past MinMagnitudeForMove queues moves each frame, and a long
 * hold without dragging starts a charge that is released when the finger lifts. Commands are
 * looked up per player action in a table whose Attack entry is swapped when the battle input type
 * changes. Event subscriptions are made on enable, after waiting for the singletons, and removed
 * on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EntityInput_Player : AEntityInput
{
    private const float ActionBufferTimer = 0.5f;

    /// <summary>
    /// Threshold on PressedDuration: shorter presses are taps, longer presses without dragging
    /// start a charge.
    /// </summary>
    public float MaxTimeForClick = 0.2f;

    /// <summary>
    /// Compared squared against the squared length of InputDirectionInCentimeters; for example 0.3
    /// becomes 0.09.
    /// </summary>
    public float MinMagnitudeForMove = 0.3f;
    public float MaxMagnitudeForAttack = 0.5f;
    public float MaxMagnitudeForCharge = 0.5f;

    /// <summary>
    /// Set by the panel press event and cleared on release or disable; Update reads gestures only
    /// while it is true.
    /// </summary>
    private bool isInputPanelPressed = false;
    /// <summary>
    /// True from the queued Charge until release queues ReleaseCharge; skills are ignored
    /// meanwhile.
    /// </summary>
    private bool isCharging = false;
    private Transform _cameraTransform;
    /// <summary>
    /// Set once a held press drags far enough to move, which keeps that same press from turning
    /// into a charge.
    /// </summary>
    private bool isMoveInput;


    /// <summary>
    /// Keyed by the integer value of each player action; RefreshInputType replaces the Attack entry
    /// in this instance's table.
    /// </summary>
    private readonly Dictionary<int, AEntityCommand> _entityActions = new Dictionary<int, AEntityCommand> {
        { (int)EntityCommandController.PlayerActions.Skill, new EntitySkillCommand() },
        { (int)EntityCommandController.PlayerActions.Attack, new EntityPlayerAttackOrMoveCommand() },

        { (int)EntityCommandController.PlayerActions.Move, new EntityPlayerMoveCommand() },
        { (int)EntityCommandController.PlayerActions.Charge, new EntityPlayerChargeCommand() },
        { (int)EntityCommandController.PlayerActions.ReleaseCharge, new EntityPlayerChargeReleaseCommand() },
        { (int)EntityCommandController.PlayerActions.Dodge, new EntityDodgeCommand() },
        { (int)EntityCommandController.PlayerActions.Guard, new EntityGuardCommand() }
    };
    public override Dictionary<int, AEntityCommand> EntityCommands
    {
        get { return _entityActions; }
    }

    // Actions availability according to data
    public ModelAbilityInfos ModelAbilityInfos
    {
        get
        {
            // Null until a target entity with a loaded model and model infos exists, so CanDodge,
            // CanGuard and CanCharge are false while loading.
            if (TargetEntity == null) return null;
            if (TargetEntity.ModelLoader == null) return null;
            if (TargetEntity.ModelLoader.IsLoaded == false || TargetEntity.ModelLoader.ModelInfos == null) return null;
            return TargetEntity.ModelLoader.ModelInfos.ModelAbilityInfos;
        }
    }
    public bool CanDodge
    {
        get { return ModelAbilityInfos != null && ModelAbilityInfos.CanDodge; }
    }
    public bool CanGuard
    {
        get { return ModelAbilityInfos != null && ModelAbilityInfos.CanGuard; }
    }
    public bool CanCharge
    {
        get { return ModelAbilityInfos != null && ModelAbilityInfos.CanCharge; }
    }

    #region Manual Attack/Default attack
    // Attack Command modification
    AEntityCommand AttackCommand_Manual = new EntityAttackCommand();
    AEntityCommand AttackCommand_Default = new EntityPlayerAttackOrMoveCommand();
    #endregion

    #region Entity Action Command Parameters
    /// <summary>
    /// One reusable parameter object per action; the vector, int and bool fields are overwritten
    /// just before each AddCommand.
    /// </summary>
    AEntityCommand.CommandParameters dodgeParam = new AEntityCommand.CommandParameters();
    AEntityCommand.CommandParameters guardParam = new AEntityCommand.CommandParameters();
    AEntityCommand.CommandParameters moveParam = new AEntityCommand.CommandParameters();
    AEntityCommand.CommandParameters attackParam = new AEntityCommand.CommandParameters();
    AEntityCommand.CommandParameters skillParam = new AEntityCommand.CommandParameters();
    AEntityCommand.CommandParameters chargeParam = new AEntityCommand.CommandParameters();
    #endregion

    /// <summary>
    /// Clears leftover commands first. The panel and UI hooks wait in coroutines because their
    /// singletons may not exist yet, while RefreshInputType runs at once so the Attack entry
    /// matches the current setting.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (CommandController != null)
        {
            // Remove all current commands
            CommandController.ClearCommands();
        }

        StartCoroutine(WaitInputManager_IE());
        StartCoroutine(WaitBattleUI_IE());

        // Event
        SimpleSingleton<BattleGameManager>.GetInstance.OnSwitchPlayerInputType += RefreshInputType;

        // Refresh Link / Control based on current battle input settings
        RefreshInputType(SimpleSingleton<BattleGameManager>.GetInstance.CurrentInputType);
    }

    private IEnumerator WaitBattleUI_IE()
    {
        while (ASingleton<BattleUIController>.HasInstance() == false)
        {
            yield return null;
        }

        SimpleSingleton<BattleUIController>.GetInstance.InputFeedbackController.SetActive(true);

        yield return null;
    }

    private IEnumerator WaitInputManager_IE()
    {
        while (ASingleton<InputManager>.HasInstance() == false)
        {
            yield return null;
        }

        SimpleSingleton<InputManager>.GetInstance.ActionPanel.OnPress += OnPress_MovePanel;
        SimpleSingleton<InputManager>.GetInstance.ActionPanel.OnRelease += OnRelease_MovePanel;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        isInputPanelPressed = false;
        // Each unsubscribe is guarded by HasInstance, so disabling after a manager is gone does
        // not touch a missing singleton.
        if (ASingleton<InputManager>.HasInstance())
        {
            SimpleSingleton<InputManager>.GetInstance.ActionPanel.OnPress -= OnPress_MovePanel;
            SimpleSingleton<InputManager>.GetInstance.ActionPanel.OnRelease -= OnRelease_MovePanel;
        }

        if (ASingleton<BattleUIController>.HasInstance() && SimpleSingleton<BattleUIController>.GetInstance.InputFeedbackController != null)
        {
            SimpleSingleton<BattleUIController>.GetInstance.InputFeedbackController.SetActive(false);
        }

        if (ASingleton<BattleGameManager>.HasInstance())
        {
            SimpleSingleton<BattleGameManager>.GetInstance.OnSwitchPlayerInputType -= RefreshInputType;
        }
    }

    public void RefreshInputType(BattleGameManager.PlayerInputTypes newInput)
    {
        // Manual mode uses EntityAttackCommand; every other mode, Auto included, uses
        // EntityPlayerAttackOrMoveCommand.
        if (newInput == BattleGameManager.PlayerInputTypes.Manual)
        {
            // Manual
            _entityActions[(int)EntityCommandController.PlayerActions.Attack] = AttackCommand_Manual;
        }
        else
        {
            // Default
            _entityActions[(int)EntityCommandController.PlayerActions.Attack] = AttackCommand_Default;
        }
    }

    #region Input
    public Transform CameraTransform
    {
        get
        {
            // Cached on the first access that finds a main camera; it stays null and is retried
            // while there is none.
            if (_cameraTransform == null)
            {
                if (Camera.main != null)
                    _cameraTransform = Camera.main.transform;
            }

            return _cameraTransform;
        }
    }

    /// <summary>
    /// Maps a 2D panel direction onto the ground relative to the camera: y runs along the flattened
    /// camera forward and x along camera right. Without a camera, x and y map directly to world x
    /// and z.
    /// </summary>
    public Vector3 Get3DVector(Vector3 inputDir)
    {
        Vector3 move = Vector3.zero;

        if (CameraTransform != null)
        {
            Vector3 camForward = Vector3.Scale(CameraTransform.forward, new Vector3(1, 0, 1)).normalized;

            // Example: a camera looking straight down flattens its forward to zero length, so
            // world forward is used instead.
            if (MathHelper.VecIsNull(camForward))
            {
                camForward = Vector3.forward;
            }
            move = (inputDir.y * camForward + inputDir.x * CameraTransform.right);
        }
        else
        {
            move.x = inputDir.x;
            move.z = inputDir.y;
            inputDir.y = 0;
        }

        return move;
    }

    private bool canAddAttackCommandInPress()
    {
        if (CommandController.CurrentCommand != null
            && CommandController.CurrentCommand.playerAction == EntityCommandController.PlayerActions.Attack
            && (CommandController.CurrentCommand.EntityCommand as EntityMoveAndAttackCommand).IsMoving == false)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #region Action Panel
    private void OnPress_MovePanel()
    {
        // Resets isMoveInput so that each new press can charge again unless it drags.
        isInputPanelPressed = true;

        isMoveInput = false;
    }

    private void OnRelease_MovePanel()
    {
        // Ignored unless a press began on this input; a release ends an active charge, and
        // otherwise the tap is classified.
        if (isInputPanelPressed)
        {
            isInputPanelPressed = false;

            if (isCharging)
            {
                isCharging = false;
                CommandController.AddCommand(EntityCommandController.PlayerActions.ReleaseCharge, chargeParam);
            }
            else
            {
                float pressedTime = SimpleSingleton<InputManager>.GetInstance.ActionPanel.PressedDuration;
                // A hold at or above MaxTimeForClick that did not charge queues nothing on
                // release.
                if (pressedTime < MaxTimeForClick)
                {
                    // Attack or Dodge
                    float magnitude_Sq = SimpleSingleton<InputManager>.GetInstance.ActionPanel.InputDirectionInCentimeters.sqrMagnitude;
                    // Example with defaults: a 0.4 drag gives 0.16 < 0.25, so Attack; a 0.6 drag
                    // gives 0.36, so Dodge if allowed, else Guard if allowed, else nothing.
                    // Without an attack controller, short taps also fall through to dodge or
                    // guard.
                    if (magnitude_Sq < MaxMagnitudeForAttack * MaxMagnitudeForAttack
                        && TargetEntity.AttackController != null)
                    {
                        CommandController.AddCommand(EntityCommandController.PlayerActions.Attack, attackParam);
                    }
                    else if (CanDodge)
                    {
                        dodgeParam.Vector3Param = Get3DVector(SimpleSingleton<InputManager>.GetInstance.ActionPanel.InputDirection);
                        CommandController.AddCommand(EntityCommandController.PlayerActions.Dodge, dodgeParam);
                    }
                    else if (CanGuard)
                    {
                        guardParam.Vector3Param = Get3DVector(SimpleSingleton<InputManager>.GetInstance.ActionPanel.InputDirection);
                        CommandController.AddCommand(EntityCommandController.PlayerActions.Guard, guardParam);
                    }
                }
            }
        }
    }
    #endregion

    protected override void ExecuteSkill(int skillIndex, int skillAnimIndex, bool skillChain)
    {
        // While charging, skills are dropped before the base handling runs; otherwise the indices
        // and chain flag are packed into skillParam and queued.
        if (isCharging)
            return;

        base.ExecuteSkill(skillIndex, skillAnimIndex, skillChain);
        skillParam.IntParam = skillIndex;
        skillParam.IntParam_01 = skillAnimIndex;
        skillParam.BoolParam = skillChain;
        CommandController.AddCommand(EntityCommandController.PlayerActions.Skill, skillParam);
    }

    #endregion


    /// <summary>
    /// In Auto mode the panel is ignored, and an attack is queued whenever one or no commands are
    /// queued, except during a tutorial explanation.
    /// </summary>
    void Update()
    {
        // On Auto battle : Always attack
        if (SimpleSingleton<BattleGameManager>.GetInstance.CurrentInputType == BattleGameManager.PlayerInputTypes.Auto)
        {
            if (!SimpleSingleton<TutorialUIController>.GetInstance.IsInExplanation
                && CommandController.Commands.Count <= 1)
            {
                CommandController.AddCommand(EntityCommandController.PlayerActions.Attack, attackParam);
            }
        }
        else
        {
            // On Manual battle : User Input
            if (isInputPanelPressed)
            {
                // Checked every frame while pressed, so moves keep being queued for as long as the
                // drag exceeds the threshold.
                float magnitude_Sq = SimpleSingleton<InputManager>.GetInstance.ActionPanel.InputDirectionInCentimeters.sqrMagnitude;
                // Move
                if (magnitude_Sq > MinMagnitudeForMove * MinMagnitudeForMove)
                {
                    isMoveInput = true;
                    moveParam.Vector3Param = Get3DVector(SimpleSingleton<InputManager>.GetInstance.ActionPanel.InputDirectionInCentimeters);
                    CommandController.AddCommand(EntityCommandController.PlayerActions.Move, moveParam);
                }
                else if (CanCharge && isMoveInput == false)
                {
                    // Pressing longer than MaxTimeForClick without any drag queues Charge, and
                    // isCharging then sends the release to ReleaseCharge.
                    if (SimpleSingleton<InputManager>.GetInstance.ActionPanel.PressedDuration > MaxTimeForClick)
                    {
                        isCharging = true;
                        CommandController.AddCommand(EntityCommandController.PlayerActions.Charge, chargeParam);
                    }
                }
            }
        }
    }
}
