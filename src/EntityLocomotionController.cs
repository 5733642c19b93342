using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves the entity by converting root-motion displacement into Rigidbody velocity each animator
/// move, plus any stacked extra velocities; Move only queues input, which Update applies on the
/// locally controlled client.
/// </summary>
[RequireComponent(typeof(EntityAnimationController), typeof(Rigidbody), typeof(EntityController))]
public class EntityLocomotionController : MonoBehaviour
{
    public float MovingTurnSpeed { get { return entityController.ModelLoader.ModelInfos.LocomotionTurnSpeed; } }
    /// <summary>
    /// Stationary and moving turn speeds are the same value, so the Lerp in ApplyExtraTurnRotation
    /// always yields that value whatever m_ForwardAmount is.
    /// </summary>
    public float StationaryTurnSpeed { get { return MovingTurnSpeed; } }
    public Rigidbody Rigidbody { get; private set; }
    public Vector3 GroundNormal { get; protected set; }

    private float m_TurnAmount;
    private float m_ForwardAmount;
    private EntityController entityController;
    private EntityAnimationController animatorController;
    /// <summary>
    /// IDs wrap from 9999 back to 0, so an ID still held after 10000 more additions can be handed
    /// out again and UpdateVelocity or RemoveAdditionalVelocity would then hit the first matching
    /// entry.
    /// </summary>
    int _nextVelocityID = 0;
    private struct VelocityPair
    {
        public int VelocityID;
        public Vector3 Velocity;
    }
    private List<VelocityPair> AdditionalVelocities = new List<VelocityPair>();
    private Vector3 RegisteredMove = Vector3.zero;

    //Get the next index in _nextVelocityID then increments it.
    //This allows for 10000 unique velocities to be stored at once on an entity
    private int GetNextVelocityID { get { _nextVelocityID  += 1; if (_nextVelocityID >= 10000) { _nextVelocityID = 0; } return _nextVelocityID; } }
    public bool HasAdditionalVelocities { get { return AdditionalVelocities.Count > 0; } }
    /// <summary>
    /// Sums every stacked velocity; with an empty list this is Vector3.zero, leaving pure root
    /// motion.
    /// </summary>
    private Vector3 AdditionalVelocity
    {
        get
        {
            Vector3 TotalVelocity = Vector3.zero;
            for (int i = 0; i < AdditionalVelocities.Count; i++)
            {
                TotalVelocity += AdditionalVelocities[i].Velocity;
            }
            return TotalVelocity;
        }
    }

    private void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();

        entityController = GetComponent<EntityController>();
        animatorController = GetComponent<EntityAnimationController>();
    }

    /// <summary>
    /// Subscribing in Start rather than Awake lets the animation controller finish its own Awake
    /// before its event is used.
    /// </summary>
    private void Start()
    {
        animatorController.OnAnimatorMoveEvent += OnAnimatorMoveEvent;

        InitRigidBody();
    }

    private void InitRigidBody()
    {
        if (Rigidbody != null)
        {
            //Disable Physic on this entity
            Rigidbody.freezeRotation = true;
            Rigidbody.useGravity = false;
            // Y position is frozen, so root motion or extra velocities with a vertical part never
            // move the entity up or down.
            Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;

            Rigidbody.detectCollisions = true;
        }
    }

    #region MovingAPI

    /// <summary>
    /// Dividing the animator's displacement by deltaTime turns it into a velocity, e.g. 0.05 units
    /// over 0.02 s gives 2.5 units/s; the deltaTime check avoids a division by zero while paused.
    /// </summary>
    private void OnAnimatorMoveEvent()
    {
        if (Rigidbody != null && Time.deltaTime > 0)
        {
            Vector3 v = (animatorController.Animator.deltaPosition / Time.deltaTime);
            // Velocity is overwritten, not added to, so any velocity set elsewhere lasts only
            // until the next animator move.
            Rigidbody.velocity = v + AdditionalVelocity;
        }
    }

    /// <summary>
    /// A kinematic Rigidbody, or none at all, is moved through the transform instead of
    /// Rigidbody.position.
    /// </summary>
    public void WarpToPosition(Vector3 newPosition)
    {
        if (Rigidbody != null && !Rigidbody.isKinematic)
        {
            Rigidbody.position = newPosition;
        }
        else
        {
            entityController.LocalTransform.position = newPosition;
        }
    }

    /// <summary>
    /// Input longer than 1 is clamped to unit length so diagonal input is not faster; when the
    /// ability controller forbids movement the queued move becomes zero, which resets the animator
    /// values.
    /// </summary>
    public void Move(Vector3 move)
    {
        //Normalize "move"
        if (move.magnitude > 1f)
        {
            move.Normalize();
        }

        //Make sure "move" isn't zero if the entity can't move
        if(entityController.AbilityController != null && !entityController.AbilityController.CanMove)
        {
            move = Vector3.zero;
        }

        //Start the move
        RegisteredMove = move;
    }

    private void ApplyMove()
    {
        Vector3 localMove = transform.InverseTransformDirection(RegisteredMove);
        // Projecting onto GroundNormal drops the part of the move that points into or out of the
        // ground.
        localMove = Vector3.ProjectOnPlane(localMove, GroundNormal);

        if (localMove.sqrMagnitude <= float.Epsilon)
        {
            //Reset animation values
            m_TurnAmount = 0;
            m_ForwardAmount = 0;
        }
        else
        {
            // Turn amount is the signed angle in radians from forward to the move direction, e.g.
            // a move straight right gives about 1.57 and straight back about 3.14.
            m_TurnAmount = Mathf.Atan2(localMove.x, localMove.z);
            m_ForwardAmount = localMove.z;

            ApplyExtraTurnRotation();
        }

        UpdateAnimator();

        //Clear that move!
        RegisteredMove = Vector3.zero;
    }
    #endregion

    #region Additional Velocity Stuff
    //Add in A new additional velocity to this object
    public int AddAdditionalVelocity(Vector3 newVelocity)
    {
        //Create the new velocity
        VelocityPair tmpVelocityPair = new VelocityPair();
        // The returned ID is the only handle for later updating or removing this velocity.
        tmpVelocityPair.VelocityID = GetNextVelocityID;
        tmpVelocityPair.Velocity = newVelocity;

        //Add That Velocity
        AdditionalVelocities.Add(tmpVelocityPair);

        //return the unique id of that id
        return tmpVelocityPair.VelocityID;
    }

    //Update a velocity by setting a new velocity at a specific ID
    public bool UpdateVelocity(int velocityID, Vector3 newVelocity)
    {
        //Find the index of this velocity ID
        int index = AdditionalVelocities.FindIndex(x => x.VelocityID == velocityID);
        if (index >= 0)
        {
            //Create the new velocity
            VelocityPair tmpVelocityPair = new VelocityPair();
            // The list holds structs, so the entry is rebuilt and written back; changing a copy
            // returned by the indexer would not change the list.
            tmpVelocityPair.VelocityID = AdditionalVelocities[index].VelocityID;
            tmpVelocityPair.Velocity = newVelocity;

            //Set the new velocity array
            AdditionalVelocities[index] = tmpVelocityPair;

            return true;
        }

        return false;
    }

    //Remove a velocity from the list of additional velocities
    public bool RemoveAdditionalVelocity(int velocityID)
    {
        //Find the index of this velocity ID
        int index = AdditionalVelocities.FindIndex(x => x.VelocityID == velocityID);
        if (index >= 0)
        {
            //Remove that velocity
            AdditionalVelocities.RemoveAt(index);

            return true;
        }

        return false;
    }
    #endregion

    void ApplyExtraTurnRotation()
    {
        if (entityController.AnimationController.IsInLocomotionState())
        {
            // help the character turn faster (this is in addition to root rotation in the animation)
            float turnSpeed = Mathf.Lerp(StationaryTurnSpeed, MovingTurnSpeed, m_ForwardAmount);
            // Rotates forward by the full turn angle, then the Lerp below moves only deltaTime *
            // turnSpeed of the way there each frame, so turning eases in.
            Vector3 newForward = MathHelper.VecRotateAroundWorldYAxis(transform.forward, m_TurnAmount * (Mathf.Rad2Deg));
            newForward = Vector3.Lerp(transform.forward, newForward, Time.deltaTime * turnSpeed);

            entityController.SetForward(newForward);
        }
    }
    public void ResetAnimatorValues()
    {
        animatorController.SetMoveValues(0f, 0f, 0f);
    }

    private void UpdateAnimator()
    {
        //Set foward and turn amounts to the animation controller
        animatorController.SetMoveValues(m_ForwardAmount, m_TurnAmount, 0.1f);
    }

    private void Update()
    {
        //If this entity is under local control
        if (entityController.NetworkController.IsLocallyControlled)
        {
            ApplyMove();
        }
    }
}
