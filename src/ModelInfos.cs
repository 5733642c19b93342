using NodeCanvas.BehaviourTrees;
using UnityEngine;

/// <summary>
/// Sits on the root of a loaded character model: its tuning values and the model parts the
/// entity's controllers use, found by Initialize once the model is placed.
/// </summary>
public class ModelInfos : MonoBehaviour
{
    /// <summary>
    /// Body left on the ground after the unspawn; optional.
    /// </summary>
    public GameObject DeadModel;
    /// <summary>
    /// Behaviour tree the AI input runs for this character; optional.
    /// </summary>
    public BehaviourTreeOwner BVRTree;

    public float LocomotionSpeedFactor = 1f;
    public float LocomotionTurnSpeed = 10f;
    public float Weight = 1f;

    public bool CanBeSmashed = false;
    public bool ResetForwardOnKnockback = true;
    /// <summary>
    /// A scene-owned entity with this set runs its own AI on every client.
    /// </summary>
    public bool UseLocalAIOnNetwork = false;

    /// <summary>
    /// The model's Animator; when not set on the prefab, Initialize takes the first one under the model.
    /// </summary>
    public Animator Animator;
    public AnimatorEventDispatcher AnimatorEventDispatcher { get; private set; }
    public ModelAbilityInfos ModelAbilityInfos { get; private set; }
    public ModelAttackInfos ModelAttackInfos { get; private set; }
    public ModelCameraInfos ModelCameraInfos { get; private set; }
    public ModelBoneAttacher ModelBoneAttacher { get; private set; }
    public ModelFXAttacher ModelFXAttacher { get; private set; }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// The event dispatcher and the root mover go on the animator's object, where the engine
    /// sends the animation events and the animator moves.
    /// </summary>
    public void Initialize()
    {
        if (IsInitialized)
        {
            return;
        }
        IsInitialized = true;

        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>(true);
        }
        if (Animator != null)
        {
            AnimatorEventDispatcher = Animator.gameObject.AddMissingComponent<AnimatorEventDispatcher>();
            Animator.gameObject.AddMissingComponent<AnimatorRootMove>();
        }

        ModelAbilityInfos = GetComponentInChildren<ModelAbilityInfos>(true);
        ModelAttackInfos = GetComponentInChildren<ModelAttackInfos>(true);
        if (ModelAttackInfos != null && ModelAttackInfos.AttackHolder == null)
        {
            ModelAttackInfos.AttackHolder = GetComponentInChildren<AttackHolder>(true);
        }
        ModelCameraInfos = GetComponentInChildren<ModelCameraInfos>(true);

        ModelBoneAttacher = this.gameObject.AddMissingComponent<ModelBoneAttacher>();
        ModelBoneAttacher.Initialize();

        ModelFXAttacher = GetComponentInChildren<ModelFXAttacher>(true);
    }
}
