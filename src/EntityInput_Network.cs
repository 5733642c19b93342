/*
 * Binds an entity to a Photon PhotonView and mirrors its state between clients. Ownership decides
 * whether the entity uses root motion and dynamic physics. OnPhotonSerializeView streams the move
 * value, transform, HP and SP. Incoming [PunRPC] calls replay remote actions: movement-style
 * actions snap the entity to the sender's pose and then queue a command through CommandController,
 * using the seven-entry command map. Damage, heal, SP, poise, stun and status calls apply
 * directly. "Receive" variants act on this input's entity, while "Do" variants act on another
 * entity found by PhotonView id.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class EntityInput_Network : AEntityInput
{
    private const float MaxPosErrorRange = 0.5f;
    private const float PosDeltaBeforeWarp = 10f;

    private PhotonPlayer _photonPlayer;
    public PhotonView PhotonView { get; private set; }
    /// <summary>
    /// When no player has been assigned and the view is owned locally, the local player is
    /// reported.
    /// </summary>
    public PhotonPlayer PhotonPlayer { get { return _photonPlayer == null && this.PhotonView.isMine ? PhotonNetwork.player : _photonPlayer; } protected set { _photonPlayer = value; } }

    private PhotonTransformView transformView;

    protected override void Awake()
    {
        base.Awake();
        this.PhotonView = GetComponent<PhotonView>();

        // Once a map switch ends, the transform view is cleared.
        SimpleSingleton<BattleMapLoader>.GetInstance.OnEndMapSwitch += OnEndMapSwitch;
    }

    private void OnEndMapSwitch()
    {
        if (transformView != null)
        {
            transformView.Clear();
        }
    }

    /// <summary>
    /// Assigns ownership and view id, then re-applies the physics and root-motion settings that
    /// depend on ownership.
    /// </summary>
    public void SetOwner(PhotonPlayer player, int viewID)
    {
        this.PhotonPlayer = player;
        this.PhotonView.viewID = viewID;

        RefreshEntity();
    }

    protected override void OnSetTargetEntity(EntityController target)
    {
        base.OnSetTargetEntity(target);
        if (target != null)
        {
            // The entity's network controller and transform view are pointed at this input's
            // PhotonView, so they share its owner and id.
            target.NetworkController.SetOwner(this.PhotonView);

            transformView = target.GetComponent<PhotonTransformView>();
            if (transformView != null)
            {
                transformView.SetPhotonView(this.PhotonView);
            }

            RefreshEntity();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (transformView != null)
        {
            transformView.enabled = false;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (transformView != null)
        {
            transformView.Clear();
            transformView.enabled = true;
        }
    }

    private void RefreshEntity()
    {
        if (TargetEntity != null)
        {
            // Root motion drives only the owning client's copy; other copies follow streamed data.
            TargetEntity.AnimationController.ApplyRootMotion = TargetEntity.NetworkController.IsMine;

            bool isDashController = TargetEntity.GetComponent<EntityLocomotionController>() == null;
            // Remote copies are always kinematic. Owned copies are kinematic only when they lack
            // an EntityLocomotionController: mine with locomotion gives false, mine without gives
            // true, not mine gives true.
            TargetEntity.GetComponent<Rigidbody>().isKinematic = TargetEntity.NetworkController.IsMine == false ? true : isDashController;
        }
    }

    public Vector3 TargetPos { get; private set; }
    public Vector3 TargetForward { get; private set; }

    /// <summary>
    /// Reading must consume values in the writer's exact order: move value, then transform data,
    /// then HP and SP. Each optional block is decided by the component presence on each client's
    /// own copy, so sender and receiver must agree on those components.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        //Skip serialize if not in Battle Phase
        if (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
        {
            return;
        }

        // Dead entities stop syncing unless they belong to the Heroes faction.
        if (TargetEntity == null
            || (TargetEntity.DeathController.IsDead
            && TargetEntity.Container.Faction != AEntityContainer.Factions.Heroes))
        {
            return;
        }

        if (stream.isWriting)
        {
            if (TargetEntity != null)
            {
                if (TargetEntity.LocomotionController != null)
                {
                    stream.SendNext(TargetEntity.AnimationController.ForwardMoveValue);
                }

                if (transformView != null)
                {
                    transformView.OnPhotonSerializeView(stream, info);
                }
                else
                {
                    stream.SendNext(TargetEntity.LocalTransform.position);
                    stream.SendNext(TargetEntity.LocalTransform.forward);
                }

                if (TargetEntity.CharacteristicsController != null)
                {
                    stream.SendNext(TargetEntity.CharacteristicsController.CurrHP);
                    stream.SendNext(TargetEntity.CharacteristicsController.CurrSP);
                }
            }
        }
        else if (stream.isReading)
        {
            // An empty stream is skipped.
            if (stream.Count > 0)
            {
                //Recieve move value here
                if (TargetEntity.LocomotionController != null)
                {
                    //smooth animations
                    float forwardMove = (float)stream.ReceiveNext();
                    // The received value sets the forward move with the lateral value 0.
                    TargetEntity.AnimationController.SetMoveValues(forwardMove, 0f, 0.02f);
                }

                if (transformView != null)
                {
                    // Positions are applied only while no additional velocities act on the entity
                    // and it is valid. The transform view still reads the stream in every case,
                    // which keeps the read order aligned.
                    bool updateView = false;
                    if (TargetEntity.LocomotionController == null
                        || (TargetEntity.LocomotionController.HasAdditionalVelocities == false && TargetEntity.IsValid()))
                    {
                        updateView = true;
                    }
                    transformView.UpdateView = updateView;
                    transformView.OnPhotonSerializeView(stream, info);
                }
                else
                {
                    Vector3 pos = (Vector3)stream.ReceiveNext();
                    Vector3 dir = (Vector3)stream.ReceiveNext();

                    TargetEntity.LocalTransform.position = pos;
                    TargetEntity.SetForward(dir);
                }

                if (TargetEntity.CharacteristicsController != null)
                {
                    //HP and SP set immediately
                    int CurrHP = (int)stream.ReceiveNext();
                    int CurrSP = (int)stream.ReceiveNext();

                    TargetEntity.CharacteristicsController.SetCurrHP(CurrHP);
                    TargetEntity.CharacteristicsController.SetCurrSP(CurrSP);
                }
            }
        }
    }

    /// <summary>
    /// Enemies are searched before players. The result is null when no view id matches.
    /// </summary>
    private AEntityContainer GetContainerFromViewID(int targetViewID)
    {
        AEntityContainer targetContainer = null;

        targetContainer = SimpleSingleton<EnemyManager>.GetInstance.Enemies.Find(x => x.Entity.NetworkController.PhotonView.viewID == targetViewID);
        if (targetContainer == null)
        {
            targetContainer = SimpleSingleton<PlayerManager>.GetInstance.Players.Find(x => x.Input.NetworkInput.PhotonView.viewID == targetViewID);
        }

        return targetContainer;
    }

    #region RPC Receive Actions

    /// <summary>
    /// Keys follow PlayerActions. CommandController looks up the incoming actions here.
    /// </summary>
    private readonly Dictionary<int, AEntityCommand> _entityActions = new Dictionary<int, AEntityCommand>
    {
        {(int)EntityCommandController.PlayerActions.Skill, new EntitySkillCommand()},
        {(int)EntityCommandController.PlayerActions.Attack, new EntityAttackCommand()},
        {(int)EntityCommandController.PlayerActions.Move, new EntityPlayerMoveCommand()},
        {(int)EntityCommandController.PlayerActions.Charge, new EntityPlayerChargeCommand()},
        {(int)EntityCommandController.PlayerActions.ReleaseCharge, new EntityPlayerChargeReleaseCommand()},
        {(int)EntityCommandController.PlayerActions.Dodge, new EntityDodgeCommand()},
        {(int)EntityCommandController.PlayerActions.Guard, new EntityGuardCommand()}
    };

    public override Dictionary<int, AEntityCommand> EntityCommands
    {
        get
        {
            return _entityActions;
        }
    }

    /// <summary>
    /// Every queued Dodge references this one instance, so its Vector3Param holds the most recently
    /// received direction.
    /// </summary>
    private AEntityCommand.CommandParameters dodgeParam = new AEntityCommand.CommandParameters() { };

    [PunRPC]
    private void ReceiveAction_Warp(Vector3 pos, Vector3 forward)
    {
        if (TargetEntity != null && TargetEntity.IsValid(false))
        {
            TargetPos = pos;
            TargetForward = forward;

            TargetEntity.WarpToPosition(pos, forward);

            if (transformView != null)
            {
                transformView.Clear();
            }
        }
    }

    [PunRPC]
    private void ReceiveAction_Dodge(Vector3 pos, Vector3 forward)
    {
        if (TargetEntity != null && TargetEntity.IsValid())
        {
            TargetPos = pos;
            TargetForward = forward;

            TargetEntity.WarpToPosition(pos, forward);

            dodgeParam.Vector3Param = forward;
            CommandController.AddCommand(EntityCommandController.PlayerActions.Dodge, dodgeParam);
        }
    }

    private AEntityCommand.CommandParameters guardParam = new AEntityCommand.CommandParameters() { };

    [PunRPC]
    private void ReceiveAction_Guard(Vector3 pos, Vector3 forward)
    {
        if (TargetEntity != null && TargetEntity.IsValid())
        {
            TargetPos = pos;
            TargetForward = forward;

            TargetEntity.WarpToPosition(pos, forward);

            guardParam.Vector3Param = forward;
            CommandController.AddCommand(EntityCommandController.PlayerActions.Guard, guardParam);
        }
    }

    private AEntityCommand.CommandParameters attackParam = new AEntityCommand.CommandParameters() { };

    [PunRPC]
    private void ReceiveAction_Attack(Vector3 pos, Vector3 forward, int attackIndex)
    {
        if (TargetEntity != null && TargetEntity.IsValid())
        {
            TargetPos = pos;
            TargetForward = forward;

            TargetEntity.WarpToPosition(pos, forward);

            attackParam.IntParam = attackIndex;
            CommandController.AddCommand(EntityCommandController.PlayerActions.Attack, attackParam);
        }
    }

    [PunRPC]
    private void ReceiveAction_Charge(Vector3 pos, Vector3 forward, int chargeLevel)
    {
        if (TargetEntity != null && TargetEntity.IsValid())
        {
            TargetPos = pos;
            TargetForward = forward;

            TargetEntity.WarpToPosition(pos, forward);

            if (chargeLevel <= 0 && TargetEntity.ChargeController.IsCharging)
            {
                CommandController.AddCommand(EntityCommandController.PlayerActions.ReleaseCharge, attackParam);
            }
            else if (!TargetEntity.ChargeController.IsCharging && chargeLevel > 0)
            {
                CommandController.AddCommand(EntityCommandController.PlayerActions.Charge, attackParam);
            }
        }
    }

    [PunRPC]
    private void ReceiveAction_Skill(Vector3 pos, Vector3 forward, int skillIndex, int skillAnimIndex)
    {
        if (TargetEntity != null && TargetEntity.IsValid())
        {
            TargetEntity.WarpToPosition(pos, forward);

            attackParam.IntParam = skillIndex;
            attackParam.IntParam_01 = skillAnimIndex;
            CommandController.AddCommand(EntityCommandController.PlayerActions.Skill, attackParam);
        }
    }

    [PunRPC]
    private void ReceiveAction_Death(bool isSmash, Vector3 smashDirection)
    {
        if (TargetEntity != null)
        {
            TargetEntity.DeathController.SetDead(isSmash, smashDirection);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceiveDamage(int fromViewID, int damage, bool isCritical, bool isGuarded, bool isSmashAttack)
    {
        EntityController fromEntity = null;
        AEntityContainer fromContainer = GetContainerFromViewID(fromViewID);
        if (fromContainer != null)
        {
            fromEntity = fromContainer.Entity;
        }

        if (TargetEntity != null)
        {
            TargetEntity.CharacteristicsController.SubHP(fromEntity, damage, isCritical, isGuarded, isSmashAttack);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoDamage(int damage, bool isCritical, bool isGuarded, bool isSmashAttack, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null)
        {
            targetContainer.Entity.CharacteristicsController.SubHP(TargetEntity, damage, isCritical, isGuarded, isSmashAttack);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceiveHeal(int fromViewID, int heal)
    {
        if (TargetEntity != null)
        {
            TargetEntity.CharacteristicsController.AddHP(heal);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoHeal(int heal, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null)
        {
            targetContainer.Entity.CharacteristicsController.AddHP(heal);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceiveSPDamage(int spDamage)
    {
        if (TargetEntity != null)
        {
            TargetEntity.CharacteristicsController.SubSP(spDamage);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoSPDamage(int spDamage, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null)
        {
            targetContainer.Entity.CharacteristicsController.SubSP(spDamage);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceiveSPHeal(int spHeal)
    {
        if (TargetEntity != null)
        {
            TargetEntity.CharacteristicsController.AddSP(spHeal);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoSPHeal(int spHeal, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null)
        {
            targetContainer.Entity.CharacteristicsController.AddSP(spHeal);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceivePoiseDamage(int poiseDamage)
    {
        if (TargetEntity != null)
        {
            TargetEntity.CharacteristicsController.SubPOISE(poiseDamage);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoPoiseDamage(int poiseDamage, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null)
        {
            targetContainer.Entity.CharacteristicsController.SubPOISE(poiseDamage);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceiveStun(int stunType, Vector3 direction, float knockbackForce)
    {
        if (TargetEntity != null && TargetEntity.IsValid(false) && TargetEntity.KnockbackController != null)
        {
            TargetEntity.KnockbackController.DoSpecificKnockback((EntityKnockbackController.KnockbackTypes)stunType, direction, knockbackForce);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoStun(int stunType, Vector3 direction, float knockbackForce, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null && targetContainer.Entity.IsValid(false) && targetContainer.Entity.KnockbackController != null)
        {
            targetContainer.Entity.KnockbackController.DoSpecificKnockback((EntityKnockbackController.KnockbackTypes)stunType, direction, knockbackForce);
        }
    }

    [PunRPC]
    private void ReceiveAction_ReceiveStatusChange(int effectType, float effectTime, float tickTime, float effectValue)
    {
        if (TargetEntity != null && TargetEntity.IsValid())
        {
            TargetEntity.PassiveController.LaunchPassiveEffect((PassiveEffectData.PassiveEffects)effectType, effectTime, tickTime, effectValue);
        }
    }

    [PunRPC]
    private void ReceiveAction_DoStatusChange(int effectType, float effectTime, float tickTime, float effectValue, int targetViewID)
    {
        AEntityContainer targetContainer = GetContainerFromViewID(targetViewID);
        if (targetContainer != null && targetContainer.Entity.IsValid())
        {
            targetContainer.Entity.PassiveController.LaunchPassiveEffect((PassiveEffectData.PassiveEffects)effectType, effectTime, tickTime, effectValue);
        }
    }

    #endregion
}
