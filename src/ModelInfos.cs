using UnityEngine;

/// <summary>
/// Held by the root object of a character model: the home screen recognises a tapped model by
/// it, and the screens showing a model play its animations through Animator.
/// </summary>
public class ModelInfos : MonoBehaviour
{
	public Animator Animator;
}
