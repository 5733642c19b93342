/*
 * Picks and holds an attack target for an entity and, for the local player's entity, shows a
 * marker on it. Each Update runs DoTargetUpdate. A valid target inside short attack range is kept.
 * Otherwise, at most every 0.2 seconds unless forced, it queries physics on the opposing faction's
 * layer for the nearest eligible collider, checking line of sight. Target changes go through
 * SetTargetContainer, which raises OnChangeTarget only when the container reference changes. The
 * search radius starts at 5 and is replaced by the model's TargetRange once the model loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(EntityController))]
public class EntityTargetController : MonoBehaviour
{
    EntityController entityController;

    /// <summary>
    /// Raised only when TargetContainer changes reference, including changes to or from null.
    /// </summary>
    public event Action OnChangeTarget;

    public EntityController Target => TargetContainer != null ? TargetContainer.Entity : null;
    public AEntityContainer TargetContainer { get; private set; }

    Transform TargetVisual;

    /// <summary>
    /// Seconds between automatic searches; refreshTargetTimer accumulates TimeManager.DeltaTime
    /// toward this value.
    /// </summary>
    private const float RefreshTargetTime = 0.2f;
    private float refreshTargetTimer = 0;

    /// <summary>
    /// Used both as the overlap sphere radius and as the line-of-sight ray length.
    /// </summary>
    float MaxRange = 5f;
    /// <summary>
    /// Vector3.Angle never exceeds 180, so at 360 the facing check rejects no collider.
    /// </summary>
    float FacingAngle = 360f;
    bool NeedLineOfSight = true;

    Ray Ray = new Ray();
    RaycastHit RayHit = new RaycastHit();
    /// <summary>
    /// These buffers are reused between queries. OverlapSphereNonAlloc fills at most these 10
    /// slots, so a search considers no more than 10 colliders.
    /// </summary>
    Collider[] Colliders = new Collider[10];

    void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    void OnDisable()
    {
        if (TargetVisual != null)
        {
            TargetVisual.gameObject.SetActive(false);
        }
    }

    void Start ()
    {
        // Only the local entity builds its marker here. UpdateTargetVisual can still build it
        // later for the player's own entity.
        if (SimpleSingleton<PlayerManager>.GetInstance.IsLocalEntity(entityController.Container))
        {
            buildTargetVisual();
        }

        entityController.ModelLoader.AddModelLoadedEvent(OnModelLoaded);
    }

    /// <summary>
    /// A model without attack infos keeps the current MaxRange.
    /// </summary>
    void OnModelLoaded(ModelInfos modelInfos)
    {
        if (modelInfos != null && modelInfos.ModelAttackInfos != null)
        {
            MaxRange = modelInfos.ModelAttackInfos.TargetRange;
        }
    }

    int sortComparer(AEntityContainer x, AEntityContainer y)
    {
        var xVector = x.Entity.LocalTransform.position - entityController.LocalTransform.position;
        var yVector = y.Entity.LocalTransform.position - entityController.LocalTransform.position;
        return Mathf.RoundToInt(xVector.sqrMagnitude - yVector.sqrMagnitude);
    }

    /// <summary>
    /// Puts colliders with an attached rigidbody first, and empty slots or colliders without one
    /// last. The rest are ordered by the rigidbody's squared distance from this entity, rounded:
    /// 4.4 against 2.8 gives 2, so x sorts after y. Gaps below 0.5 compare equal.
    /// </summary>
    int sortColliderComparer(Collider x, Collider y)
    {
        if (x != null && x.attachedRigidbody != null)
        {
            if (y == null || y.attachedRigidbody == null)
            {
                return -1;
            }
        }

        if (x == null || x.attachedRigidbody == null)
        {
            if (y != null && y.attachedRigidbody != null)
            {
                return 1;
            }
        }

        if (x == null || x.attachedRigidbody == null)
        {
            if (y == null || y.attachedRigidbody == null)
            {
                return 0;
            }
        }

        var xVector = x.attachedRigidbody.position - entityController.LocalTransform.position;
        var yVector = y.attachedRigidbody.position - entityController.LocalTransform.position;
        return Mathf.RoundToInt(xVector.sqrMagnitude - yVector.sqrMagnitude);
    }

    /// <summary>
    /// True means reject: there is no entity, the entity fails IsValid(true), or it is in stealth.
    /// </summary>
    private bool removePredicate(AEntityContainer x)
    {
        return x.Entity == null || !x.Entity.IsValid(true) || (x.Entity.AbilityController != null && x.Entity.AbilityController.IsStealth);
    }

    AEntityContainer GetClosestEntity(List<AEntityContainer> entities, int targetLayer)
    {
        AEntityContainer retVal = null;

        // The loop below walks the whole array rather than the hit count, so leftovers from the
        // previous query must be cleared first.
        Array.Clear(Colliders, 0, Colliders.Length);
        var collEntities = Physics.OverlapSphereNonAlloc(entityController.LocalTransform.position, MaxRange, Colliders, (1 << targetLayer) /*10=playerLayer, 11=enemyLayer*/, QueryTriggerInteraction.Ignore);

        if (collEntities <= 0)
        {
            return null;
        }

        // Sorting nearest first makes the first accepted collider the closest eligible one.
        Array.Sort(Colliders, sortColliderComparer);
        float TargetDistance = float.MaxValue;
        // With no target, the distance stays at float.MaxValue, so every candidate passes the
        // switch threshold.
        if (Target != null)
        {
            TargetDistance = (Target.LocalTransform.position - entityController.LocalTransform.position).sqrMagnitude;
        }
        for (int i = 0; i < Colliders.Length; i++)
        {
            if (Colliders[i] == null || Colliders[i].attachedRigidbody == null)
            {
                continue;
            }

            var enemyVector = Colliders[i].attachedRigidbody.position - entityController.LocalTransform.position;
            float newTargetDistance = enemyVector.sqrMagnitude;

            // Take a current target at squared distance 9. A candidate at 8.5 (gap 0.5) or farther
            // is skipped, while one at 7 (gap 2) is considered. The current target itself gives a
            // gap of 0, so with a target set only a closer entity can be returned.
            if ( (TargetDistance - newTargetDistance) < 1 /*If we're close enough, don't bother changing targets*/)
            {
                continue;
            }

            var angle = Vector3.Angle(enemyVector.normalized, entityController.LocalTransform.forward);
            if (angle > FacingAngle)
            {
                continue;
            }

            if (NeedLineOfSight)
            {
                //Check if anything is between us and the target (ie.  If we need line of sight)
                Ray.origin = entityController.LocalTransform.position + Vector3.up * 0.5f;
                // The ray starts half a unit above this entity and follows the vector to the
                // candidate, tilted half a unit upward.
                Ray.direction = enemyVector + Vector3.up * 0.5f;
                var hit = Physics.Raycast(Ray, out RayHit, MaxRange);
                if (hit)
                {
                    // The first thing hit must be a rigidbody on the target layer, though not
                    // necessarily the candidate's own. Otherwise the loop moves on to the next
                    // collider.
                    if (RayHit.rigidbody != null && RayHit.rigidbody.gameObject.layer == targetLayer)
                    {
                        var newTarget = Colliders[i].attachedRigidbody.GetComponent<EntityController>().Container;
                        if (removePredicate(newTarget))
                        {
                            continue;
                        }

                        retVal = Colliders[i].attachedRigidbody.GetComponent<EntityController>().Container;
                        break;
                    }
                }
            }
            else
            {
                var newTarget = Colliders[i].attachedRigidbody.GetComponent<EntityController>().Container;
                if (removePredicate(newTarget))
                {
                    continue;
                }

                retVal = Colliders[i].attachedRigidbody.GetComponent<EntityController>().Container;
                break;
            }
        }




        return retVal;
    }

    AEntityContainer GetClosestHero()
    {
        var entities = SimpleSingleton<PlayerManager>.GetInstance.Players;
        return GetClosestEntity(entities, 10 /*playerLayer*/);
    }

    AEntityContainer GetClosestEnemy()
    {
        var entities = SimpleSingleton<EnemyManager>.GetInstance.Enemies;
        return GetClosestEntity(entities, 11 /*enemyLayer*/);
    }

    void SetTargetContainer(AEntityContainer newTarget)
    {
        if (newTarget != TargetContainer)
        {
            TargetContainer = newTarget;

            if(OnChangeTarget != null)
            {
                OnChangeTarget();
            }
        }
    }


    /// <summary>
    /// The checks run in order. An invalid self, or one that cannot auto-target, clears the target.
    /// A valid target in short range is kept without advancing the timer. An invalid target is
    /// cleared and the timer set to RefreshTargetTime, so the search below runs in this same call:
    /// 0.2 plus a 0.016 frame gives 0.216, past the threshold.
    /// </summary>
    public void DoTargetUpdate(bool force = false)
    {
        if (!entityController.IsValid(true))
        {
            SetTargetContainer(null);
            return;
        }

        if (!entityController.AbilityController.CanAutoTarget)
        {
            SetTargetContainer(null);
            return;
        }

        if (Target != null)
        {
            bool validTarget = Target.IsValid();
            if (validTarget && entityController.AttackController.IsInShortRange(Target))
            {
                //If we're inside our attack range, don't bother switching
                return;
            }

            if (!validTarget)
            {
                SetTargetContainer(null);
                refreshTargetTimer = RefreshTargetTime;
            }
        }

        refreshTargetTimer += TimeManager.DeltaTime;
        if (refreshTargetTimer > RefreshTargetTime || force)
        {
            refreshTargetTimer = 0;

            AEntityContainer newTarget = null;
            // Heroes search the enemy layer and villains the player layer; any other faction finds
            // nothing.
            if (entityController.Container.Faction == AEntityContainer.Factions.Heroes)
            {
                newTarget = GetClosestEnemy();
            }
            else if (entityController.Container.Faction == AEntityContainer.Factions.Villains)
            {
                newTarget = GetClosestHero();
            }

            if (newTarget != TargetContainer)
            {
                // Here TargetContainer is non-null whenever newTarget is null. An empty search
                // result keeps the old target unless that container is no longer valid.
                if (newTarget != null || !TargetContainer.IsValid())
                {
                    SetTargetContainer(newTarget);
                }
            }
        }
    }

	void updateTarget ()
    {
        DoTargetUpdate();
	}

    /// <summary>
    /// The marker is shown only on the entity owned by MyPlayer, and only while that entity has a
    /// target.
    /// </summary>
    bool shouldDisplayVisual()
    {
        if (SimpleSingleton<PlayerManager>.GetInstance.MyPlayer == null || SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity != entityController)
        {
            return false;
        }

        if (Target == null)
        {
            return false;
        }

        return true;
    }
    void buildTargetVisual()
    {
        if (TargetVisual == null)
        {
            var visualTemplate = ResourceLoader.LoadAsset<GameObject>("TargetVisualObj");
            if (visualTemplate != null)
            {
                var visual = GameObject.Instantiate(visualTemplate);
                TargetVisual = visual.transform;
                // Parented without keeping its world position. UpdateTargetVisual then moves it to
                // the target's world position every frame.
                TargetVisual.SetParent(transform, false);
            }
        }

    }
    void UpdateTargetVisual()
    {
        if (!shouldDisplayVisual())
        {
            if (TargetVisual != null)
            {
                TargetVisual.gameObject.SetActive(false);
            }
            return;
        }

        if (TargetVisual == null)
        {
            buildTargetVisual();
        }

        if (TargetVisual != null)
        {
            TargetVisual.gameObject.SetActive(true);

            TargetVisual.position = Target.LocalTransform.position;
        }
    }

    /// <summary>
    /// The target is updated first so the marker follows this frame's target.
    /// </summary>
    void Update()
    {
        updateTarget();
        UpdateTargetVisual();
    }
}
