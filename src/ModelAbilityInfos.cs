using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which actions a character model has, and the seconds each charge level takes.
/// </summary>
public class ModelAbilityInfos : MonoBehaviour
{
    public bool CanDodge = true;
    public bool CanGuard = false;
    public bool CanCharge = true;
    /// <summary>
    /// The dodge of this model is an attack (Attack_Swipe_01).
    /// </summary>
    public bool CanUseSwipeAttack = false;

    /// <summary>
    /// Seconds from level N to N+1 at index N-1; missing levels take 1 second.
    /// </summary>
    public List<float> ChargeTimePerLevel = new List<float>() { 1f, 1f };
}
