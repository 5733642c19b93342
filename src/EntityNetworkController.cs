/*
 * Decides whether this client owns or drives an entity over the Photon network and broadcasts the
 * entity's gameplay actions (warp, dodge, guard, attack, charge, skill, death, damage, heal, SP,
 * poise, stun and status changes) to the other clients as RPCs. The PhotonView is looked up on the
 * same GameObject in Awake unless SetOwner has already supplied one. Every send goes through
 * CanSendEvent, so nothing leaves an offline or non-owning client. Sends that involve a second
 * entity pass it by Photon view ID, with -1 when it has none, and most of the damage, heal and
 * status sends flush the outgoing queue at once.
 */
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class EntityNetworkController : MonoBehaviour
{
    public PhotonView PhotonView { get; private set; }
    /// <summary>
    /// Can differ from IsMine only for a scene object this client does not own: if the loaded
    /// model's infos set UseLocalAIOnNetwork, the entity is still driven locally. The override
    /// needs the model to be loaded, because ModelInfos must be non-null; before that this returns
    /// IsMine.
    /// </summary>
    public bool IsLocallyControlled
    {
        get
        {
            //See if this thing should act like it is locally controlled
            if (IsMine == false && entityController != null && entityController.ModelLoader != null && entityController.ModelLoader.ModelInfos != null && IsSceneObject && entityController.ModelLoader.ModelInfos.UseLocalAIOnNetwork)
            {
                //If it should, return true
                return true;
            }
            return IsMine;
        }
    }
    public bool IsMine
    {
        get
        {
            // With no PhotonView or no connection the entity counts as owned here, so offline play
            // runs as if local. When online, the client owns it if the view is its own, or if the
            // view is a scene view and this client is the master client.
            return PhotonView == null || NetworkManager.IsConnected == false || PhotonView.isMine || (PhotonView.isSceneView && NetworkManager.IsMasterClient);
        }
    }
    public bool IsSceneObject
    {
        get
        {
            // A missing PhotonView counts as a scene object, matching IsMine's offline case.
            return PhotonView == null || PhotonView.isSceneView;
        }
    }
    public bool IsSynced
    {
        get
        {
            // Only checks that a view exists; it says nothing about being connected.
            return PhotonView != null;
        }
    }

    private EntityController entityController;

    private void Awake()
    {
        // Keeps a view already assigned through SetOwner instead of replacing it with the
        // component lookup. If the GameObject has no PhotonView, the field stays null and the
        // entity behaves as offline and owned.
        if (PhotonView == null)
        {
            PhotonView = GetComponent<PhotonView>();
        }

        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// Replaces the view that every ownership check and send uses; passing null puts the entity in
    /// the offline, locally owned state.
    /// </summary>
    public void SetOwner(PhotonView photonView)
    {
        PhotonView = photonView;
    }

    /// <summary>
    /// Stricter than IsMine: without a view or a connection it returns false, so the sends do
    /// nothing in offline play even though IsMine is true there. It also ignores the
    /// UseLocalAIOnNetwork override, so a scene entity run by local AI on a non-master client still
    /// sends nothing.
    /// </summary>
    bool CanSendEvent()
    {
        //Only send events if connected if this is not the scene object, if this is the local controller, or if we are the scene master
        if (PhotonView != null && NetworkManager.IsConnected && (PhotonView.isMine || (PhotonView.isSceneView && NetworkManager.IsMasterClient)))
        {
            return true;
        }

        return false;
    }

    public void SendAction_Warp(Vector3 to, Vector3 forward)
    {
        if (CanSendEvent())
        {
            // The RPC name is matched by string against the receiving method on the other clients,
            // so renaming either side breaks the call. With PhotonTargets.Others the sender gets
            // no copy of its own action.
            PhotonView.RPC("ReceiveAction_Warp", PhotonTargets.Others, to, forward);
        }
    }

    public void SendAction_Dodge(Vector3 from, Vector3 to)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_Dodge", PhotonTargets.Others, from, to);
        }
    }

    public void SendAction_Guard(Vector3 from, Vector3 to)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_Guard", PhotonTargets.Others, from, to);
        }
    }

    public void SendAction_Attack(Vector3 from, Vector3 to, int attackIndex)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_Attack", PhotonTargets.Others, from, to, attackIndex);
        }
    }

    public void SendAction_Charge(Vector3 from, Vector3 to, int chargeLevel)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_Charge", PhotonTargets.Others, from, to, chargeLevel);
        }
    }

    public void SendAction_Skill(Vector3 from, Vector3 to, int skillIndex, int skillAnimIndex)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_Skill", PhotonTargets.Others, from, to, skillIndex, skillAnimIndex);
        }
    }

    public void SendAction_Death(bool isSmash, Vector3 smashDirection)
    {
        if (CanSendEvent())
        {
            // OthersBuffered makes the server keep this call and replay it to clients that join
            // later, so a late joiner also sees the death. The other actions are not buffered and
            // are lost for anyone who joins after they are sent.
            PhotonView.RPC("ReceiveAction_Death", PhotonTargets.OthersBuffered, isSmash, smashDirection);
        }
    }

    public void SendAction_ReceiveDamage(EntityController from, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
    {
        if (CanSendEvent())
        {
            // -1 marks "no attacker view" for the receivers. It is sent when from is null or has
            // no network controller or view, for example damage from the environment.
            int fromViewID = -1;
            if (from != null && from.NetworkController != null && from.NetworkController.PhotonView != null)
            {
                fromViewID = from.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_ReceiveDamage", PhotonTargets.Others, fromViewID, damage, isCriticalHit, isGuarded, isSmashAttack);
            // Sends the queued RPC right away instead of waiting for Photon's next regular
            // dispatch, so the hit reaches the other clients with less delay. The heal, SP, poise,
            // stun and status sends below do the same.
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoDamage(int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            // The argument order here (damage, flags, then target view ID) differs from
            // ReceiveAction_ReceiveDamage, which puts the source ID first. Each receiver must
            // declare its parameters in the same order as its send.
            PhotonView.RPC("ReceiveAction_DoDamage", PhotonTargets.Others, damage, isCriticalHit, isGuarded, isSmashAttack, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_ReceiveHeal(EntityController from, int heal)
    {
        if (CanSendEvent())
        {
            int fromViewID = -1;
            if (from != null && from.NetworkController != null && from.NetworkController.PhotonView != null)
            {
                fromViewID = from.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_ReceiveHeal", PhotonTargets.Others, fromViewID, heal);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoHeal(int heal, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_DoHeal", PhotonTargets.Others, heal, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_ReceiveSPDamage(EntityController from, int spDamage)
    {
        if (CanSendEvent())
        {
            // Unlike the damage and heal sends, only the amount is sent, with no view ID for the
            // source.
            PhotonView.RPC("ReceiveAction_ReceiveSPDamage", PhotonTargets.Others, spDamage);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoSPDamage(int spDamage, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_DoSPDamage", PhotonTargets.Others, spDamage, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_ReceiveSPHeal(EntityController from, int spHeal)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_ReceiveSPHeal", PhotonTargets.Others, spHeal);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoSPHeal(int spHeal, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_DoSPHeal", PhotonTargets.Others, spHeal, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_ReceivePoiseDamage(EntityController from, int poiseDamage)
    {
        if (CanSendEvent())
        {
            PhotonView.RPC("ReceiveAction_ReceivePoiseDamage", PhotonTargets.Others, poiseDamage);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoPoiseDamage(int poiseDamage, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_DoPoiseDamage", PhotonTargets.Others, poiseDamage, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_ReceiveStun(EntityController from, EntityKnockbackController.KnockbackTypes stunType, Vector3 direction, float knockbackForce)
    {
        if (CanSendEvent())
        {
            // The stun type goes over the wire as its int value. Receivers must cast it back to
            // the same enum, so reordering KnockbackTypes members changes what older messages
            // mean.
            PhotonView.RPC("ReceiveAction_ReceiveStun", PhotonTargets.Others, (int)stunType, direction, knockbackForce);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoStun(EntityKnockbackController.KnockbackTypes stunType, Vector3 direction, float knockbackForce, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            PhotonView.RPC("ReceiveAction_DoStun", PhotonTargets.Others, (int)stunType, direction, knockbackForce, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_ReceiveStatusChange(EntityController from, PassiveEffectData.PassiveEffects effectType, float effectTime, float tickTime, float effectValue)
    {
        if (CanSendEvent())
        {
            // The effect type is sent as an int like the stun type, followed by its duration, tick
            // interval and value as floats.
            PhotonView.RPC("ReceiveAction_ReceiveStatusChange", PhotonTargets.Others, (int)effectType, effectTime, tickTime, effectValue);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public void SendAction_DoStatusChange(PassiveEffectData.PassiveEffects effectType, float effectTime, float tickTime, float effectValue, EntityController target)
    {
        if (CanSendEvent())
        {
            int targetViewID = -1;
            if (target != null && target.NetworkController != null && target.NetworkController.PhotonView != null)
            {
                targetViewID = target.NetworkController.PhotonView.viewID;
            }
            // The target view ID goes last, after the effect fields. It is -1 when the target has
            // no view, which receivers must treat as "no target".
            PhotonView.RPC("ReceiveAction_DoStatusChange", PhotonTargets.Others, (int)effectType, effectTime, tickTime, effectValue, targetViewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }
}
