/*
 * Entity that turns animation events into attacks. Start-hit and launch events look up the attack
 * indexed by the event; start-hit then activates an available hitbox of the event's type, and
 * launch runs the attack directly. Stop-hit events deactivate the active hitboxes of that type,
 * and the end-of-attack-command event deactivates all hitboxes. Attack data comes from the loaded
 * model's attack holder.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupportPlayerController : EntityController
{
    private AttackHolder AttackHolder
    {
        // Reads through ModelLoader and its model infos without null checks, so a loaded model is
        // needed before any attack event arrives.
        get { return this.ModelLoader.ModelInfos.ModelAttackInfos.AttackHolder; }
    }
    public bool IsActive { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        this.GetComponent<EntityAnimationController>().OnAnimationEvent += this.OnAnimationEvent;
    }

    private void DoAttack(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        // Safety
        if (this.AttackHolder == null)
        {
            return;
        }

        // Getting attack Index
        int attackIndex = EntityAttackController.GetAttackIndex(animEvent);

        // Comparing attack data
        AAttack attack = this.AttackHolder.GetAttackForType(attackIndex);

        // Special attack types
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StartHitAttack)
        {
            // The hitbox type comes from the same event; when no hitbox of that type is available,
            // the hit is dropped.
            EntityHitboxController.Hitboxes hitboxesType = EntityAttackController.GetHitBoxType(animEvent);
            AHitbox hitbox = HitboxController.GetAvailableHitbox(hitboxesType);
            if (hitbox != null)
            {
                hitbox.Activate(attack, hitboxesType);
            }
        }
        else
        {
            // Reached here only by LaunchAttack, given the filter in OnAnimationEvent; the attack
            // runs with this entity passed in.
            attack.DoAttack(this);
        }
    }

    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        // Attack 
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StartHitAttack
            || animEventType == AnimatorEventDispatcher.AnimEvents.LaunchAttack)
        {
            this.DoAttack(animEventType, animEvent);
        }

        // Attack Stop Anim Events
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StopHitAttack)
        {
            EntityHitboxController.Hitboxes hitboxesType = EntityAttackController.GetHitBoxType(animEvent);
            List<AHitbox> activeHitboxes = HitboxController.GetActiveHitboxes(hitboxesType);
            for (int i = 0; i < activeHitboxes.Count; i++)
            {
                if (activeHitboxes[i] != null)
                {
                    activeHitboxes[i].Deactivate();
                }
            }
        }

        // Safe with ACTUAL attack
        if (animEventType == AnimatorEventDispatcher.AnimEvents.EndCommand_Attack)
        {
            HitboxController.DeactivateAllHitboxes();
        }
    }

}
