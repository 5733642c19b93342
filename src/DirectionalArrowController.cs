/*
 * Shows an arrow at the local player that points at the next goal once the player has issued no
 * commands for a second during battle. It hides outside battle, without a valid player, or when
 * commands arrive. GetTargetTransform chooses the goal: the closest essential enemy first, then
 * the closest warp point, safe area, objective item or interest point that a complete NavMesh path
 * reaches. Visibility runs through a tweener, played forward to show and, after a delay, in
 * reverse to hide; Update places and turns the arrow whenever the tween is not fully hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class DirectionalArrowController : MonoBehaviour
{
    public UITweener VisibilityTweener;

    /// <summary>
    /// Seconds without player commands before the arrow shows.
    /// </summary>
    const float DisplayTimer = 1f;
    /// <summary>
    /// Delay before the hide tween starts.
    /// </summary>
    const float HideTimer = 1f;

    /// <summary>
    /// Seconds since the last command; reset whenever commands exist or the player is missing.
    /// </summary>
    float timer = 0f;

    public bool IsVisible { get; private set; }
    
    /// <summary>
    /// False on the first frame after showing, so the arrow snaps to direction; afterwards it
    /// eases.
    /// </summary>
    bool useLerp;

    void Awake()
    {
        // Starts true, so the next call takes the hide path and the tween ends hidden after
        // HideTimer.
        IsVisible = true;
        SetVisible(false);
    }

    public void SetVisible(bool visible)
    {
        // Hiding waits HideTimer, while showing cancels a pending hide; a call that does not
        // change the state starts nothing.
        if (IsVisible && !visible) // Hide arrow
        {
            StopAllCoroutines();
            StartCoroutine(SetUnvisible_IE());
        }
        else if(!IsVisible) // Show arrow
        {
            if (visible)
            {
                StopAllCoroutines();
                VisibilityTweener.PlayForward();
            }
        }

        IsVisible = visible;
    }

    IEnumerator SetUnvisible_IE()
    {
        yield return new WaitForSeconds(HideTimer);

        VisibilityTweener.PlayReverse();
    }

    /// <summary>
    /// One path buffer reused by every call and every instance.
    /// </summary>
    static NavMeshPath bufferPath = new NavMeshPath();

    static bool CanAccessPoint(Transform from, IGameplayPoint target)
    {
        if (from != null
            && target != null
            && target.isActiveAndEnabled
            && target.LocalTransform != null)
        {
            var result = NavMesh.CalculatePath(from.position, target.LocalTransform.position, NavMesh.AllAreas, bufferPath);
            // Only a complete NavMesh path counts; a partial or failed path rejects the point.
            return result && bufferPath.status == NavMeshPathStatus.PathComplete;
        }

        return false;
    }

    public static Transform GetTargetTransform(Transform from)
    {
        // Enemies are taken without a path check and win over every map point.
        EntityController enemy = SimpleSingleton<EnemyManager>.GetInstance.GetClosestEssentialEnemyFromPos(from.position);
        if (enemy != null)
        {
            return enemy.LocalTransform;
        }

        // Fallback order is warp point, safe area, objective item, interest point; each must be
        // active and reachable, otherwise the next kind is tried.
        IGameplayPoint point = SimpleSingleton<BattleMapLoader>.GetInstance.GetClosestWarpPoint(from.position);
        point = CanAccessPoint(from, point) ? point : null;

        if (point == null || !point.isActiveAndEnabled)
        {
            point = SimpleSingleton<BattleMapLoader>.GetInstance.GetClosestSafeArea(from.position);
            point = CanAccessPoint(from, point) ? point : null;
        }

        if (point == null || !point.isActiveAndEnabled)
        {
            point = SimpleSingleton<BattleMapLoader>.GetInstance.GetClosestObjectiveItem(from.position);
            point = CanAccessPoint(from, point) ? point : null;
        }

        if (point == null || !point.isActiveAndEnabled)
        {
            point = SimpleSingleton<BattleMapLoader>.GetInstance.GetClosestInterestPoint(from.position);
            point = CanAccessPoint(from, point) ? point : null;
        }

        if (point != null && point.isActiveAndEnabled)
        {
            return point.LocalTransform;
        }

        return null;
    }

    bool GetForward(out Vector3 forward)
    {
        forward = Vector3.zero;
        EntityController entity = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity;
        
        Transform target = GetTargetTransform(entity.LocalTransform);

        if (target != null)
        {
            // Not normalized, and it may include a height difference.
            forward = target.position - entity.LocalTransform.position;
            return true;
        }

        return false;
    }

    private void Update()
    {
        if (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
        {
            SetVisible(false);
            timer = 0;
            return;
        }

        if (SimpleSingleton<PlayerManager>.GetInstance.MyPlayer == null
            || SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity == null
            || !SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.IsValid())
        {
            SetVisible(false);
            timer = 0f;
            return;
        }
        
        var hasCommands = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input.Input.CommandController.HasCommand;

        // Commands hide the arrow and restart the wait, but the update continues.
        if (hasCommands)
        {
            SetVisible(false);
            timer = 0;
        }

        // Uses TimeManager.DeltaTime, while the turning below uses Time.deltaTime.
        timer += TimeManager.DeltaTime;
        
        // Example: one second after the last command, the arrow shows if a target exists.
        if (timer >= DisplayTimer && !IsVisible)
        {
            Vector3 direction = Vector3.zero;
            bool foundTarget = GetForward(out direction);
            if (foundTarget)
            {
                SetVisible(true);

                useLerp = false;
            }
        }

        // While the tween is above zero, including during the fade-out, the arrow follows the
        // player and keeps aiming.
        if (VisibilityTweener.tweenFactor > 0f)
        {
            Vector3 dir = Vector3.zero;

            bool foundTarget = GetForward(out dir);
            if (foundTarget)
            {
                transform.position = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity.LocalTransform.position;

                if (useLerp)
                {
                    // Eases with a factor of deltaTime × 10, about 0.16 per frame at 60 fps.
                    transform.forward = Vector3.Lerp(transform.forward, dir, Time.deltaTime * 10);
                }
                else
                {
                    transform.forward = dir;
                }
                useLerp = true;
            }
            else
            {
                // Losing the target mid-display hides the arrow.
                SetVisible(false);
            }
        }
    }
}
