/*
 * Base for input sources that drive one entity through its EntityCommandController. A subclass
 * supplies the int-keyed command table. SetInputActive registers this input with the controller
 * and SetInputInactive clears it. SetTargetEntity swaps the controlled entity, running the unset
 * hook for the old entity before the set hook for the new one. DoSkill forwards to ExecuteSkill
 * only while the entity may use skills.
 */
using UnityEngine;
using System.Collections.Generic;
[RequireComponent(typeof(EntityCommandController))]
public abstract class AEntityInput : MonoBehaviour
{
    public EntityController TargetEntity { get; protected set; }
    public AEntityContainer EntityLoader { get; private set; }
    public EntityCommandController CommandController { get; private set; }

    public abstract Dictionary<int, AEntityCommand> EntityCommands { get; }

    protected virtual void Awake()
    {
        // RequireComponent guarantees the controller exists here. The input then starts disabled,
        // so something must enable it explicitly.
        CommandController = GetComponent<EntityCommandController>();
        enabled = false;
    }
    protected virtual void OnEnable()
    {

    }
    protected virtual void OnDisable()
    {

    }

    public void SetEntityContainer(AEntityContainer entityLoader)
    {
        EntityLoader = entityLoader;
    }

    /// <summary>
    /// OnSetTargetEntity runs even for a null target, and reassigning the same entity still runs
    /// both hooks.
    /// </summary>
    public void SetTargetEntity(EntityController target)
    {
        if (TargetEntity != null)
        {
            OnUnsetTargetEntity(TargetEntity);
        }
        TargetEntity = target;
        OnSetTargetEntity(target);
    }

    public void SetInputActive()
    {
        if (CommandController != null)
        {
            CommandController.SetInput(this);
        }
    }

    public void SetInputInactive()
    {
        if (CommandController != null)
        {
            CommandController.SetInput(null);
        }
    }

    protected virtual void OnUnsetTargetEntity(EntityController target)
    {

    }

    protected virtual void OnSetTargetEntity(EntityController target)
    {

    }

    /// <summary>
    /// TargetEntity must be set before this is called, because its AbilityController is read
    /// without a null check.
    /// </summary>
    public void DoSkill(int skillIndex, int skillAnimIndex, bool isSkillChain)
    {
        if (TargetEntity.AbilityController.CanUseSkill)
        {
            ExecuteSkill(skillIndex, skillAnimIndex, isSkillChain);
        }
    }

    protected virtual void ExecuteSkill(int skillIndex, int skillAnimIndex, bool isSkillChain)
    {
    }
}
