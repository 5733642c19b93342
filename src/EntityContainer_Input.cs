/*
 * Chooses which input component drives the container's entity and swaps it on demand.
 * SetAsInputType deactivates the old input and fetches the component for the new type from
 * InputObj. It wires that component to the container and entity only once an entity is set. A
 * separate network input is fetched or added in Awake and retargeted whenever a new input is
 * wired. A counter-based action lock lets nested callers lock and unlock independently.
 */
using UnityEngine;

[RequireComponent(typeof(AEntityContainer))]
public class EntityContainer_Input : MonoBehaviour
{
    public GameObject InputObj;

    public enum InputTypes { None = -1, PlayerInput = 0, AI = 1, Network = 2 }
    public AEntityContainer EntityContainer { get; private set; }
    public AEntityInput Input { get; private set; }
    public EntityInput_Network NetworkInput { get; private set; }

    /// <summary>
    /// Counts outstanding LockAction calls; UnlockAction floors it at zero, so extra unlocks cannot
    /// go negative and cancel a later lock.
    /// </summary>
    private int ActionLockCount = 0;


    public EntityContainer_Input.InputTypes DefaultInputType
    {
        get
        {
            return InputTypes.None;
        }
    }
    public EntityContainer_Input.InputTypes InputType { get; private set; }


    void Awake()
    {
        this.EntityContainer = this.GetComponent<AEntityContainer>();

        this.InputType = DefaultInputType;

        this.NetworkInput = InputObj.AddMissingComponent<EntityInput_Network>();
    }

    public void SetAsInputType(InputTypes inputType)
    {
        this.InputType = inputType;

        // Remove old one
        if (this.Input != null)
        {
            this.Input.SetInputInactive();
            this.Input.enabled = false;

            this.Input = null;
        }

        switch (inputType)
        {
            case InputTypes.PlayerInput: this.Input = InputObj.AddMissingComponent<EntityInput_Player>(); break;
            case InputTypes.AI: this.Input = InputObj.AddMissingComponent<EntityInput_AI>(); break;
            case InputTypes.Network: this.Input = InputObj.AddMissingComponent<EntityInput_Network>(); break;
            // Default or dead will disable input
            case InputTypes.None: this.Input = null; break;
            default: Debug.LogError("No action defined for input type : " + inputType.ToString()); break;
        }

        // With no entity yet, the chosen type is only stored; SetEntity later calls
        // RefreshInputType to finish the wiring.
        if (this.Input != null && this.EntityContainer.Entity != null)
        {
            this.Input.SetEntityContainer(EntityContainer);
            this.Input.SetTargetEntity(EntityContainer.Entity);
            this.Input.SetInputActive();
            this.Input.enabled = true;

            if (this.NetworkInput != null)
            {
                this.NetworkInput.SetTargetEntity(this.EntityContainer.Entity);
            }
        }
    }

    [ContextMenu("Set as INPUT AI")]
    public void SetAsAI()
    {
        this.SetAsInputType(InputTypes.AI);
    }

    [ContextMenu("Set as INPUT Player")]
    public void SetAsPlayer()
    {
        this.SetAsInputType(InputTypes.PlayerInput);
    }

    [ContextMenu("Set as INPUT Network")]
    public void SetAsNetwork()
    {
        this.SetAsInputType(InputTypes.Network);
    }

    [ContextMenu("Set as INPUT None")]
    public void SetAsNone()
    {
        this.SetAsInputType(InputTypes.None);
    }

    public void RefreshInputType()
    {
        this.SetAsInputType(this.InputType);
    }

    public bool IsActionLocked { get { return ActionLockCount > 0; } }

    public void LockAction()
    {
        ActionLockCount++;
    }
    public void UnlockAction()
    {
        // Example: two locks then three unlocks give 2, 1, 0, 0.
        ActionLockCount = Mathf.Max(ActionLockCount - 1, 0);
    }
}
