/*
 * Runs one entity's active skills as a state machine driven by repeated ExecuteAction calls and by
 * animation events. A call in the None state may consume SP when locally controlled, plays launch
 * effects, makes the entity invincible, starts the skill animation and sends the action over the
 * network. The state then stays Attack until the EndCommand_Skill animation event or CancelAttack
 * moves it to End or Cancelled. The next ExecuteAction call reports Success or Failure for those
 * states, clears invincibility and returns to None. Skill timers are built from the character's
 * active skills by InitializeSkillController and are advanced every frame in Update.
 */
using System.Collections;
using Models;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add both listed components when this one is added.
/// </summary>
[RequireComponent(typeof(EntityController), typeof(EntityDestinationController))]
public class EntitySkillController : MonoBehaviour
{
    ///////////////////////////////// Nested Enums: /////////////////////////////////
    private enum AttackStates
    {
        /// <summary>
        /// None means idle, Attack means a skill is running, End means it finished normally and
        /// Cancelled means it was interrupted. The last two persist until ExecuteAction reads them
        /// and returns to None.
        /// </summary>
        None,
        Attack,
        End,
        Cancelled,
    }

    ///////////////////////////////// Other Variable: /////////////////////////////////
    public List<SkillTimer> ActiveSkillList = new List<SkillTimer>();
    public List<SkillTimer> PassiveSkillList = new List<SkillTimer>();

    ///////////////////////////////// Private Variables: /////////////////////////////////
    private EntityController entityController;
    /// <summary>
    /// Set on every ExecuteAction call that gets past the initial checks. It is used only to turn
    /// the entity toward the target when a skill starts.
    /// </summary>
    private EntityController Target = null;
    private AttackStates State = AttackStates.None;
    private AttackHolder AttackHolder { get { return entityController.ModelLoader.ModelInfos.ModelAttackInfos.AttackHolder; } }

    public bool IsInSkill
    {
        get { return State == AttackStates.Attack; }
    }
    /// <summary>
    /// Becomes true when the AllowCommandOverride animation event arrives during a skill. It is
    /// reset to false when a skill starts and when the End or Cancelled state is consumed.
    /// </summary>
    public bool AllowCommandOverride { get; private set; }
    /// <summary>
    /// Guards against setting or clearing invincibility twice, so that each SetInvincible is
    /// matched by one UnsetInvincible.
    /// </summary>
    public bool IsInvincibleSet { get; private set; }

    ///////////////////////////////// Unity Callbacks: /////////////////////////////////
    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    private void Start()
    {
        entityController.AnimationController.OnAnimationEvent += OnAnimationEvent;
    }

    private void OnDisable()
    {
        // Disabling mid-skill cancels it, then forces the state to None so that a leftover End or
        // Cancelled is not reported when the component is enabled again.
        CancelAttack();
        State = AttackStates.None;
        entityController.AnimationController.ResetSkill();
    }

    ///////////////////////////////// Class Methods: /////////////////////////////////
    private void setSkillInvincibility()
    {
        if (!IsInvincibleSet)
        {
            IsInvincibleSet = true;
            entityController.InvincibilityController.SetInvincible();
        }
    }

    private void unsetSkillInvincibility()
    {
        if (IsInvincibleSet)
        {
            IsInvincibleSet = false;
            entityController.InvincibilityController.UnsetInvincible();
        }
    }

    /// <summary>
    /// Waits one frame at a time until the cut-in manager exists, then runs its preload for this
    /// entity.
    /// </summary>
    private IEnumerator PreloadSkillCutIn_IE()
    {
        while (!ASingleton<BattleCutInManager>.HasInstance())
        {
            yield return null;
        }

        yield return SimpleSingleton<BattleCutInManager>.GetInstance.CutIn_Skill.PreloadForEntity(entityController);
    }

    public void InitializeSkillController()
    {
        if (entityController.ModelCharacter.ActiveSkills != null)
        {
            if (entityController.ModelCharacter.ActiveSkills.Count > 0)
            {
                // The preload is started only when the character has at least one active skill;
                // null entries are skipped when the timers are built.
                StartCoroutine(PreloadSkillCutIn_IE());
            }

            for (int i = 0; i < entityController.ModelCharacter.ActiveSkills.Count; i++)
            {
                AddActiveSkill(entityController.ModelCharacter.ActiveSkills[i]);
            }
        }
    }

    private void AddActiveSkill(MasterData_ActiveSkill activeSkill)
    {
        if (activeSkill != null)
        {
            SkillTimer newSkill = new SkillTimer();
            newSkill.InitSkill(entityController, activeSkill);
            ActiveSkillList.Add(newSkill);
        }
    }

    private void endAttack()
    {
        // The animator skill is reset on every call. Hitboxes are turned off and the state moves
        // to End only if a skill is running, so calling this in any other state leaves the state
        // unchanged.
        entityController.AnimationController.ResetSkill();
        if (State == AttackStates.Attack)
        {
            entityController.HitboxController.DeactivateAllHitboxes();
            State = AttackStates.End;
        }
    }

    public void CancelAttack()
    {
        // After endAttack, a running skill is in End, and any End state becomes Cancelled. A skill
        // that had finished but was not yet consumed is therefore also reported as Failure, while
        // None is left as it is.
        endAttack();
        unsetSkillInvincibility();
        if (State == AttackStates.End)
        {
            State = AttackStates.Cancelled;
        }
    }

    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        // Animation events are ignored unless a skill is running.
        if (!IsInSkill)
        {
            return;
        }

        if (animEventType == AnimatorEventDispatcher.AnimEvents.AllowCommandOverride)
        {
            AllowCommandOverride = true;
        }

        if (animEventType == AnimatorEventDispatcher.AnimEvents.EndCommand_Skill)
        {
            endAttack();
        }
    }

    public SkillTimer GetSkillForIndex(int skillIndex)
    {
        if (skillIndex >= 0 && skillIndex < ActiveSkillList.Count)
        {
            return ActiveSkillList[skillIndex];
        }
        return null;
    }

    public AEntityCommand.ActionResult ExecuteAction(EntityController target, int skillIndex, int skillAnimIndex, bool isSkillChain)
    {
        // These checks run before the state switch, so a failing check returns Failure even while
        // a skill is in progress, and the state is left as it was.
        if (!entityController.CanExecuteAction() || skillIndex < 0 || !entityController.AbilityController.CanUseSkill)
        {
            return AEntityCommand.ActionResult.Failure;
        }

        Target = target;

        switch (State)
        {
            case AttackStates.None:
                AllowCommandOverride = false;

                if (entityController.NetworkController.IsLocallyControlled)
                {
                    var skill = GetSkillForIndex(skillIndex);

                    if (skill == null)
                    {
                        return AEntityCommand.ActionResult.Failure;
                    }

                    // Only the locally controlled copy runs the skill timer and pays SP, and only
                    // when ExecuteSkill returns true. Remote copies still play the effects and
                    // animation below.
                    bool shouldConsumeSP = ActiveSkillList[skillIndex].ExecuteSkill(isSkillChain);
                    if (shouldConsumeSP)
                    {
                        int requiredSP = ActiveSkillList[skillIndex].SP;
                        entityController.CharacteristicsController.SubSP(requiredSP);
                        SoundManager.PlayBattleSE(Constants.BattleSE.Skill);

                        // Only play skill voice & chain display for normal cases & not chain turns
                        if (!isSkillChain)
                        {
                            entityController.VoiceController.SetBattleVoice(ActiveSkillList[skillIndex].SkillData.voice_id, EntityVoiceController.VoicePriorities.Skill);
                            SimpleSingleton<BattleUIController>.GetInstance.SkillUIManager.DisplayChainChange();
                        }
                    }
                }

                SimpleSingleton<BattleStatisticsManager>.GetInstance.AddSkillUsed();
                AFXController fx = SimpleSingleton<BattleFXManager>.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.SkillLaunch);
                entityController.FXController.LaunchFX(fx, ModelBoneAttacher.Bones.Pivot);
                setSkillInvincibility();
                State = AttackStates.Attack;

                entityController.AnimationController.SetSkill(skillAnimIndex);

                // Set forward
                if (Target != null)
                {
                    // The offset runs from this entity to the target; for a target at (3,0,4)
                    // relative to the entity, it is (3,0,4).
                    Vector3 diff = Target.LocalTransform.position - entityController.LocalTransform.position;
                    entityController.SetForward(diff);
                }

                // The position and facing are read after SetForward, so the network message
                // carries the direction that was just set.
                entityController.NetworkController.SendAction_Skill(entityController.LocalTransform.position, entityController.LocalTransform.forward, skillIndex, skillAnimIndex);
                break;
            // While the skill runs, further calls change nothing and return InProgress.
            case AttackStates.Attack:
                break;
            case AttackStates.End:
                unsetSkillInvincibility();
                State = AttackStates.None;
                AllowCommandOverride = false;
                // A skill that ended normally reports Success once, and the state machine is ready
                // for the next skill.
                return AEntityCommand.ActionResult.Success;
            case AttackStates.Cancelled:
                unsetSkillInvincibility();
                State = AttackStates.None;
                AllowCommandOverride = false;
                return AEntityCommand.ActionResult.Failure;
        }

        return AEntityCommand.ActionResult.InProgress;
    }

    /// <summary>
    /// MonoBehaviour method.
    /// </summary>
    private void Update()
    {
        // Update all skill timers in the list
        for (int i = 0; i < ActiveSkillList.Count; i++)
        {
            // Every skill timer is advanced each frame, whether or not a skill is running.
            ActiveSkillList[i].Update();
        }
    }
}
