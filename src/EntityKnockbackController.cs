/*
 * Applies knockback reactions to an entity. A request is checked against the current state, the
 * entity's poise is set to zero, the model may be turned, the knockback animation starts, and a
 * coroutine moves the entity. A plain knockback pushes through an extra velocity registered with
 * the LocomotionController for a short timer. A fly-out-screen knockback moves the entity along a
 * line until it passes a point, then plays an explosion effect near the edge of the camera view.
 * StopKnockback, also run by the ResetKnockback animation event, clears the velocity and state.
 */
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class EntityKnockbackController : MonoBehaviour 
{
    #region Class/struct/enum
    public enum KnockbackTypes
    {
        /// <summary>
        /// None means no knockback is running; DeathFly_Outscreen is the only value that makes
        /// IsFlying true.
        /// </summary>
        None,
        Knockback,
        DeathFly_Outscreen
    }
    #endregion

    #region Events
    public event System.Action OnStartKnockback;
    public event System.Action OnEndKnockback;
    #endregion

    #region Members
    private EntityController entityController;
    #endregion

    #region Constants
    const float KnockbackForce_Villain = 10f;
    const float KnockbackForce_Heroe = 5f;

    /// <summary>
    /// Seconds the knockback velocity stays applied before it is removed.
    /// </summary>
    const float KnockbackTimer = 0.05f;

    private const float MinFlySpeed = 20f;
    private const float OutScreenSpeed = 4f;
    /// <summary>
    /// Lower bound of the random blend toward straight up used to pick the flight end point.
    /// </summary>
    private const float OutScreenStopMotion = 0.2f;
    #endregion

    /// <summary>
    /// Only villains whose model info allows smashing can be sent flying off screen.
    /// </summary>
    public bool AllowFlyOutScreen
    {
        get
        {
            return entityController.Container.Faction == AEntityContainer.Factions.Villains && entityController.ModelLoader.ModelInfos.CanBeSmashed;
        }
    }

    /// <summary>
    /// A new Knockback arriving during a Knockback is accepted only for villains.
    /// </summary>
    public bool AllowKnockbackChain
    {
        get
        {
            return entityController.Container.Faction == AEntityContainer.Factions.Villains;
        }
    }

    public bool IsInKnockback { get; private set; }
    public bool IsFlying
    {
        get { return KnockbackType == KnockbackTypes.DeathFly_Outscreen; }
    }

    /// <summary>
    /// The knockbakc type for this entity if any
    /// </summary>
    public KnockbackTypes KnockbackType { get; private set; }

    /// <summary>
    /// The knockback Direction for this entity if any
    /// </summary>
    public Vector3 KnockbackDirection { get; private set; }

    /// <summary>
    /// -1 means no extra velocity is registered; otherwise it holds the id returned by the
    /// LocomotionController.
    /// </summary>
    private int KnockbackVelocityID = -1;

    #region Monobehaviour API
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        entityController.AnimationController.OnAnimationEvent += OnAnimationEvent;
    }
    #endregion

    #region AnimatorEventDispatcher
    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (animEventType == AnimatorEventDispatcher.AnimEvents.ResetKnockback)
        {
            StopKnockback();
        }
    }
    #endregion

    #region Velocity
    private void SetVelocity(Vector3 velocity)
    {
        // Without a LocomotionController nothing is applied and the id stays -1.
        if(entityController.LocomotionController != null)
        {
            // The slot is registered once and then updated, so chained knockbacks reuse one
            // velocity entry instead of stacking.
            if (KnockbackVelocityID < 0)
            {
                KnockbackVelocityID = entityController.LocomotionController.AddAdditionalVelocity(velocity);
            } else {
                entityController.LocomotionController.UpdateVelocity(KnockbackVelocityID, velocity);
            }
        }
    }

    private void ClearVelocity()
    {
        // With no registered slot this does nothing, so it can run from both the coroutine and
        // StopKnockback.
        if(KnockbackVelocityID >= 0)
        {
            entityController.LocomotionController.RemoveAdditionalVelocity(KnockbackVelocityID);
            KnockbackVelocityID = -1;
        }        
    }
    #endregion

    #region FlyingParameters
    private void SetFlyingAnimParameters(KnockbackTypes knockBackType)
    {
        bool setFlying = (knockBackType == KnockbackTypes.DeathFly_Outscreen);
        entityController.AnimationController.SetFlying(setFlying);
    }

    private void ClearFlyingAnimParameters()
    {
        entityController.AnimationController.SetFlying(false);
    }
    #endregion

    public void StopKnockback()
    {
        ClearVelocity();

        // OnEndKnockback fires only if a knockback was running; the velocity and type are cleared
        // either way.
        if (IsInKnockback)
        {
            IsInKnockback = false;
            fireEvent(OnEndKnockback);
        }

        // Resetting the type also ends IsFlying and lets any knockback type be accepted again.
        KnockbackType = KnockbackTypes.None;
    }

    #region Knockback
    private void StartKnockback(KnockbackTypes knockbackType)
    {
        // OnStartKnockback fires only on first entry; a chained knockback re-runs the animation
        // and type without firing it again.
        if (!IsInKnockback)
        {
            IsInKnockback = true;
            fireEvent(OnStartKnockback);
        }

        SetFlyingAnimParameters(knockbackType);
        entityController.AnimationController.SetKnockback();

        KnockbackType = knockbackType;
    }
    #endregion

    /// <summary>
    /// Calculates the type of knockback this object will do based on the entity's state.
    /// </summary>
    /// <param name="knockBackForce"> The knockBackFormce gotten from the hitbox </param>
    /// <returns></returns>
    private KnockbackTypes GetKnockbackType(float knockBackForce)
    {
        KnockbackTypes knockbackType = KnockbackTypes.Knockback;

        // Guarding yields None; otherwise the result is a plain Knockback, so DeathFly_Outscreen
        // is reached only through DoSpecificKnockback.
        if(entityController.CharacteristicsController.IsInGuard)
        {
            knockbackType = KnockbackTypes.None;
        }

        return knockbackType;
    }

    /// <summary>
    /// Do the specific type of Knockback
    /// Skips all calculations to do the logic for a specific KnockBack Type
    /// </summary>
    public void DoSpecificKnockback(KnockbackTypes knockback, Vector3 direction, float knockBackForce)
    {
        if (knockback != KnockbackTypes.None && entityController.IsValid(false))
        {
            // A fly-out-screen request on an entity that cannot be smashed is dropped entirely.
            if(knockback == KnockbackTypes.DeathFly_Outscreen && !AllowFlyOutScreen){
                return;
            }

            // Once flying, only another fly request can replace it.
            if(KnockbackType == KnockbackTypes.DeathFly_Outscreen && knockback != KnockbackTypes.DeathFly_Outscreen){
                return;
            }

            // Example: a hero already in Knockback ignores a second Knockback, while a villain
            // restarts it with the new direction.
            if(KnockbackType == KnockbackTypes.Knockback && knockback == KnockbackTypes.Knockback && !AllowKnockbackChain){
                return;
            }

            // Poise is zeroed only after every rejection check has passed.
            entityController.CharacteristicsController.SetCurrPOISE(0);

            KnockbackDirection = direction;

            if (entityController.ModelLoader.ModelInfos.ResetForwardOnKnockback)
            {
                // Faces the entity opposite to the push direction, toward where the hit came from.
                entityController.SetForward(KnockbackDirection * -1.0f);  
            }

            // Must run before the coroutine starts, because the push loop keeps going only while
            // IsInKnockback is true.
            StartKnockback(knockback);

            if(knockback == KnockbackTypes.DeathFly_Outscreen){
                StartCoroutine(DoOutScreenFlyMove_IE(direction));
            } else if(knockback == KnockbackTypes.Knockback){
                StartCoroutine(DoKnockbackMove_IE(direction, knockBackForce));
            }
            
        }
    }

    /// <summary>
    /// Do a knockback.
    /// Calculates the type of knockback this object will do based on the knockBackForce and the entity's state.
    /// </summary>
    /// <param name="direction"></param>
    /// <param name="knockBackForce"></param>
    public KnockbackTypes DoKnockback(Vector3 direction, float knockBackForce)
    {
        KnockbackTypes knockbackType = GetKnockbackType(knockBackForce);

        // The computed type is returned even if DoSpecificKnockback later rejects it.
        if (knockbackType != KnockbackTypes.None)
        {
            DoSpecificKnockback(knockbackType, direction, knockBackForce);
        }

        return knockbackType;
    }

    System.Collections.IEnumerator DoKnockbackMove_IE(Vector3 direction, float knockbackForce)
    {
        float knockBackForce = 0;

        // Speed comes from the entity's faction: heroes get 5, every other faction 10.
        if (entityController.Container.Faction == AEntityContainer.Factions.Heroes)
        {
            knockBackForce = KnockbackForce_Heroe;
        }
        else {
            knockBackForce = KnockbackForce_Villain;
        }

        // Example: a villain pushed along (3,0,4) normalizes to (0.6,0,0.8) and gets velocity
        // (6,0,8).
        SetVelocity(direction.normalized * knockBackForce);

        float currKnockBackTimer = KnockbackTimer;
        // Ends when the timer runs out or StopKnockback clears IsInKnockback; with 1/60 s frames,
        // 0.05 s lasts three frames.
        while (IsInKnockback && currKnockBackTimer > 0)
        {
            currKnockBackTimer -= TimeManager.DeltaTime;
            yield return null;
        }

        ClearVelocity();
    }

    System.Collections.IEnumerator DoFlyMove_IE()
    {
        while(IsInKnockback)
        {
            yield return null;
        }
    }

    System.Collections.IEnumerator DoOutScreenFlyMove_IE(Vector3 direction)
    {
        if(entityController.RigidBody != null){
            // Kinematic with collisions off lets WarpToPosition move the body freely; these
            // settings are not restored in this method.
            entityController.RigidBody.isKinematic = true;
            entityController.RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
            entityController.RigidBody.detectCollisions = false;
        }
        
        float distance = 5f;
        
        Vector3 startPoint = entityController.LocalTransform.position;
        // The end point lies 5 units away, in a direction blended from the hit direction toward up
        // by a random 0.2 to 0.6. Example: direction (1,0,0) with 0.5 blends to (0.5,0.5,0),
        // normalized about (0.71,0.71,0), giving an offset near (3.54,3.54,0).
        Vector3 endPoint = startPoint + Vector3.Lerp(direction, Vector3.up, UnityEngine.Random.Range(OutScreenStopMotion, 0.6f)).normalized * distance;

        AFXController smokeFX = BattleFXManager.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.FlyOutScreenSmoke);
        entityController.FXController.LaunchFX(smokeFX, ModelBoneAttacher.Bones.Pelvis);

        Vector3 toStartPos = (startPoint - endPoint).normalized;
        Vector3 toEndPos = (endPoint - startPoint).normalized;

        {
            // Move character away
            Vector3 currPos = startPoint;
            bool loop = true;
            float curveTime = 0f;

            entityController.VoiceController.SetBattleVoice((int)EntityVoiceController.eBattle.FlyAway, EntityVoiceController.VoicePriorities.None);

            while (loop)
            {
                // Uses Time.deltaTime here, while the push coroutine uses TimeManager.DeltaTime.
                curveTime += Time.deltaTime;
                // The elapsed time is normalized by the curve time for evaluation only. Speed
                // never drops below MinFlySpeed.
                float normalizedCurveTime = Mathf.Clamp01(curveTime / BattleFXManager.GetInstance.FlyCurveTime);
                float speed = BattleFXManager.GetInstance.FlyCurve.Evaluate(normalizedCurveTime) * BattleFXManager.GetInstance.FlySpeedFactor;
                // Example: curve value 0.5 with factor 30 gives 15, raised to 20; at 0.02 s per
                // frame that is 0.4 units, so the 5 units take about 13 frames.
                speed = Mathf.Max(speed, MinFlySpeed);

                // Movement stays on the straight line from start to end; only its speed varies.
                currPos = currPos + (toEndPos * speed) * Time.deltaTime;

                // Out of screen
                if (Vector3.Dot(toEndPos, endPoint - currPos) < 0)
                {
                    // Stop move
                    loop = false;
                }

                entityController.WarpToPosition(currPos, toStartPos);

                yield return null;
            }
        }

        ClearFlyingAnimParameters();

        // Make explosion
            /* Get the intersection of a ray and the camera frustum. */
            BattleCameraController.GetInstance.DoShake();

            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
            Vector3 fxPoint = Vector3.zero;
            bool success = false;
            float shortestDist = float.MaxValue;
            Ray ray = new Ray(startPoint, toEndPos);
     
            // Only planes with the start point on their positive side are raycast, and the nearest
            // hit is kept, giving where the flight line leaves the camera view. If no plane is
            // hit, fxPoint stays at the world origin.
            for (int i = 0; i < planes.Length; ++i)
            {
                if (planes[i].GetSide(startPoint))
                {
                    float dist = 0.0f;
                    success = planes[i].Raycast(ray, out dist);
     
                    if (success && dist < shortestDist)
                    {
                        // New shortest distance
                        fxPoint = ray.GetPoint(dist);
                        shortestDist = dist;
                    }
                }
            }
     
            Vector3 viewPortPoint = Camera.main.WorldToViewportPoint(fxPoint);
            viewPortPoint.z = 1f; // Ignore depth
     
            // Normalize and clamp viewport to avoid big deviation
            Vector3 clampedViewportPoint = viewPortPoint.normalized;
            // x and y are clamped into the 0 to 1 viewport range.
            clampedViewportPoint.x = Mathf.Clamp01(viewPortPoint.x);
            clampedViewportPoint.y = Mathf.Clamp01(viewPortPoint.y);
            clampedViewportPoint.z = 1f;
       
            // Points near an edge are pushed past it: x of 0.95 becomes 1.1 and x of 0.05 becomes
            // -0.1; y moves by 0.1 the same way.
            clampedViewportPoint.x += (clampedViewportPoint.x >= 0.9f ? 0.15f : 0);
            clampedViewportPoint.x -= (clampedViewportPoint.x <= 0.1f ? 0.15f : 0);

            clampedViewportPoint.y += (clampedViewportPoint.y >= 0.9f ? 0.1f : 0);
            clampedViewportPoint.y -= (clampedViewportPoint.y <= 0.1f ? 0.1f : 0);

            // The viewport point is turned into a world point through the FX orthographic camera
            // at depth 1.
            Vector3 explosionPos = BattleCameraController.GetInstance.Camera_FXOrtho.ViewportToWorldPoint(clampedViewportPoint);

            AFXController explosionFX = BattleFXManager.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.FlyExplosion);

            Vector3 explosionForward = Vector3.right;
            // The forward vector points from the explosion toward the centre of the FX camera
            // view.
            explosionForward = BattleCameraController.GetInstance.Camera_FXOrtho.ViewportToWorldPoint(new Vector3(0.5f,0.5f,1f)) - explosionPos;

            // Parented to the main camera so the effect moves with it.
            explosionFX.LocalTransform.parent = Camera.main.transform;
            explosionFX.LocalTransform.localRotation = Quaternion.identity;

            explosionFX.Play(explosionPos, explosionForward);
            SoundManager.PlayBattleSE(Constants.BattleSE.FlyExplosion);
            // The smoke launched at the start of the flight is hidden one second after the
            // explosion.
            TimeManager.GetInstance.DoTimedAction(1f, delegate {
                if(smokeFX != null)
                    smokeFX.gameObject.SetActiveSafe(false);
            });

        yield break;
    }

    #region EventManagement
    private void fireEvent(System.Action eventToFire)
    {
        // The null check keeps a call with no subscribers from throwing.
        if(eventToFire != null)
        {
            eventToFire();
        }
    }
    #endregion
}
