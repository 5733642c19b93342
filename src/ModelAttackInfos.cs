using UnityEngine;

/// <summary>
/// Attack data of a character model: its attack prefabs and the ranges of its first strike and of
/// its auto-target.
/// </summary>
public class ModelAttackInfos : MonoBehaviour
{
    public AttackHolder AttackHolder;

    /// <summary>
    /// Distance at which the entity stops walking and strikes.
    /// </summary>
    public float InitialRange = 1.5f;
    /// <summary>
    /// Half-angle from forward within which a target counts as in range, in degrees.
    /// </summary>
    public float InitialRangeAngle = 45f;
    /// <summary>
    /// Radius of the auto-target search.
    /// </summary>
    public float TargetRange = 5f;
}
