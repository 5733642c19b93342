/*
 * Drives an AI entity whose decisions come from a NodeCanvas behaviour tree instead of the player.
 * When the entity's model loads, the tree prefab from ModelInfos is instantiated under this object
 * and its blackboard seeded with the entity, transform and animator. Enabling and disabling start
 * and stop the tree. Player switches and target changes rewrite the blackboard keys
 * CurrentPlayerTransform, TargetEntity and TargetTransform.
 */
using NodeCanvas.BehaviourTrees;
using System.Collections.Generic;
using UnityEngine;

public class EntityInput_AI : AEntityInput
{
    private GameObject BVRTreeObj;

    public BehaviourTreeOwner BVRTreeOwner;

    /// <summary>
    /// Only Attack is mapped, so EntityCommandController ignores any other action queued for this
    /// input.
    /// </summary>
    private readonly Dictionary<int, AEntityCommand> _entityActions = new Dictionary<int, AEntityCommand>
    {
        {(int)EntityCommandController.PlayerActions.Attack, new EntityPlayerAttackOrMoveCommand()}
    };

    public override Dictionary<int, AEntityCommand> EntityCommands
    {
        get
        {
            return _entityActions;
        }
    }

    /// <summary>
    /// Also called from OnEntityModelLoaded to bring a fresh tree into the enabled state. Removing
    /// the handler before adding it keeps repeated calls from subscribing twice.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (BVRTreeOwner != null)
        {
            if (!BVRTreeOwner.isRunning)
            {
                BVRTreeOwner.StartBehaviour();
            }
            BVRTreeOwner.gameObject.SetActive(true);
        }

        CommandController.ClearCommands();

        PlayerManager.GetInstance.OnSwitchMyEntity -= OnSwitchCurrentPlayer;
        PlayerManager.GetInstance.OnSwitchMyEntity += OnSwitchCurrentPlayer;
        RefreshCurrentPlayerTarget();
        RefreshTarget();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (BVRTreeOwner != null)
        {
            if (BVRTreeOwner.isRunning)
            {
                BVRTreeOwner.StopBehaviour();
            }
            BVRTreeOwner.gameObject.SetActive(false);
        }

        // Unsubscribes only when a PlayerManager instance exists.
        if (ASingleton<PlayerManager>.HasInstance())
        {
            PlayerManager.GetInstance.OnSwitchMyEntity -= OnSwitchCurrentPlayer;
        }
    }

    /// <summary>
    /// These subscriptions are paired with the removals in OnUnsetTargetEntity.
    /// </summary>
    protected override void OnSetTargetEntity(EntityController target)
    {
        base.OnSetTargetEntity(target);

        target.ModelLoader.AddModelLoadedEvent(OnEntityModelLoaded);
        if (target.TargetController != null)
        {
            target.TargetController.OnChangeTarget += RefreshTarget;
        }
    }

    protected override void OnUnsetTargetEntity(EntityController target)
    {
        base.OnUnsetTargetEntity(target);

        target.ModelLoader.RemoveModelLoadedEvent(OnEntityModelLoaded);
        if (target.TargetController != null)
        {
            target.TargetController.OnChangeTarget -= RefreshTarget;
        }
    }

    private void OnEntityModelLoaded(ModelInfos modelInfos)
    {
        // The tree is created once per input. Later model loads, or models without a tree, change
        // nothing.
        if (BVRTreeObj == null && modelInfos.BVRTree != null)
        {
            BVRTreeObj = Instantiate(modelInfos.BVRTree.gameObject) as GameObject;
            BVRTreeObj.transform.SetParent(transform, false);
            BVRTreeOwner = BVRTreeObj.GetComponent<BehaviourTreeOwner>();
            BVRTreeOwner.blackboard.SetValue("Self", EntityLoader);
            BVRTreeOwner.blackboard.SetValue("SelfTransform", EntityLoader.Entity.LocalTransform);
            BVRTreeOwner.blackboard.SetValue("SelfAnimator", modelInfos.Animator);
            // Re-running the enable or disable handler starts or stops the new tree to match this
            // component's state. When enabled, it also fills the player and target blackboard
            // keys.
            if (enabled)
            {
                OnEnable();
            }
            else
            {
                OnDisable();
            }
        }
    }

    private void RefreshCurrentPlayerTarget()
    {
        if (BVRTreeOwner != null)
        {
            Transform currentPlayer = null;

            if (PlayerManager.GetInstance.MyPlayer != null
                && PlayerManager.GetInstance.MyPlayer.Entity != null)
            {
                currentPlayer = PlayerManager.GetInstance.MyPlayer.Entity.LocalTransform;
            }

            // Null is written when there is no player, so the tree never keeps a stale transform.
            BVRTreeOwner.blackboard.SetValue("CurrentPlayerTransform", currentPlayer);
        }
    }

    private void OnSwitchCurrentPlayer(AEntityContainer newPlayer)
    {
        RefreshCurrentPlayerTarget();
    }

    private void RefreshTarget()
    {
        if (BVRTreeOwner != null)
        {
            AEntityContainer targetContainer = null;
            Transform targetTransform = null;

            if (TargetEntity.TargetController != null
                && TargetEntity.TargetController.Target != null)
            {
                targetContainer = TargetEntity.TargetController.TargetContainer;
                targetTransform = TargetEntity.TargetController.Target.LocalTransform;
            }

            // Both keys become null when the entity has no target.
            BVRTreeOwner.blackboard.SetValue("TargetEntity", targetContainer);
            BVRTreeOwner.blackboard.SetValue("TargetTransform", targetTransform);
        }
    }
}
