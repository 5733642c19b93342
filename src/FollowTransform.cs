using UnityEngine;

/// <summary>
/// Keeps this object at its target's position every frame, until the target is unset.
/// </summary>
public class FollowTransform : MonoBehaviour
{
	public Transform Target { get; private set; }

	public void SetTarget(Transform target)
	{
		Target = target;
		LateUpdate();
	}

	public void UnsetTarget()
	{
		Target = null;
	}

	private void LateUpdate()
	{
		if (Target != null)
		{
			transform.position = Target.position;
		}
	}
}
