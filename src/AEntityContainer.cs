/*
 * Holds one entity plus its loader and input components, and pauses input while the entity is
 * dead. SetEntity hooks the entity's death and respawn events and refreshes input. On death the
 * current input type is saved and replaced by None, and on respawn the saved type is restored;
 * pending commands are cleared both times. Map switch start and end are passed on to the entity,
 * and the end also warps it back to its spawn point.
 */
using UnityEngine;

[RequireComponent(typeof(EntityContainer_Loader), typeof(EntityContainer_Input))]
public abstract class AEntityContainer : MonoBehaviour
{
    /// <summary>
    /// Starts as None, so a respawn with no recorded death leaves input off.
    /// </summary>
    private EntityContainer_Input.InputTypes deathInputType = EntityContainer_Input.InputTypes.None;

    public EntityContainer_Loader Loader { get; private set; }
    public EntityContainer_Input Input { get; private set; }
    public Factions Faction { get; private set; }
    public enum Factions { None, Heroes, Villains }
    public EntityController Entity { get; private set; }
    public PhotonPlayer PhotonPlayer { get; private set; }

    void Awake()
    {
        this.Loader = this.GetComponent<EntityContainer_Loader>();
        this.Input = this.GetComponent<EntityContainer_Input>();
    }

    public void SetEntity(EntityController entity)
    {
        this.Entity = entity;

        // Without a death controller the entity still gets input, but its input is never paused.
        if (this.Entity.DeathController != null)
        {
            this.Entity.DeathController.OnDeath += this.OnEntityDeath;
            this.Entity.DeathController.OnRespawn += this.OnEntityRespawn;
        }

        // Refresh input once entity is set
        this.Input.RefreshInputType();
    }

    public void SetOwner(PhotonPlayer player, int viewID)
    {
        this.PhotonPlayer = player;

        // Refresh Input Network owner
        if (this.Input.NetworkInput != null)
        {
            this.Input.NetworkInput.SetOwner(player, viewID);
        }
    }

    public void SetFaction(Factions faction)
    {
        this.Faction = faction;
    }

    public void OnStartMapSwitch()
    {
        if (this.Entity != null)
        {
            this.Entity.OnStartMapSwitch();
        }
    }

    /// <summary>
    /// The warp happens before the entity's own end-of-switch handling; without a loader neither
    /// runs.
    /// </summary>
    public void OnEndMapSwitch()
    {
        if (this.Loader != null)
        {
            this.Loader.SetEntityToSpawnPoint();
            if (this.Entity != null)
            {
                this.Entity.OnEndMapSwitch();
            }
        }
    }

    [ContextMenu("Respawn")]
    public void Respawn()
    {
        // Manual respawn
        if (this.Entity != null)
        {
            this.Entity.Respawn();
        }
    }

    [ContextMenu("Force death")]
    public void SetDead()
    {
        // max DEGATS
        if (this.Entity != null)
        {
            // Damage equal to MaxHP sends the kill through the normal damage path instead of
            // setting death directly.
            if (this.Entity.CharacteristicsController != null)
            {
                this.Entity.CharacteristicsController.SubHP(null, this.Entity.CharacteristicsController.MaxHP, false, false, true);
            }
            else
            {
                this.Entity.DeathController.SetDead(false, Vector3.zero);
            }
        }
    }

    protected virtual void OnEntityDeath()
    {

        // At death, clear commands
        if (this.Input.Input != null)
        {
            // Clear all current commands
            this.Input.Input.CommandController.ClearCommands();
        }

        // Must be read before the next line overwrites InputType with None, or respawn would
        // restore None.
        this.deathInputType = this.Input.InputType;

        this.Input.SetAsInputType(EntityContainer_Input.InputTypes.None);
    }

    protected virtual void OnEntityRespawn()
    {
        // At respawn, clear commands
        if (this.Input.Input != null)
        {
            // Clear all current commands
            this.Input.Input.CommandController.ClearCommands();
        }

        this.Input.SetAsInputType(this.deathInputType);
    }

    public bool IsValid()
    {
        if (this.Entity == null)
        {
            return false;
        }

        // An entity with no death controller counts as alive while it is active and enabled.
        if (!this.Entity.isActiveAndEnabled || (this.Entity.DeathController != null && this.Entity.DeathController.IsDead))
        {
            return false;
        }

        return true;
    }
}
