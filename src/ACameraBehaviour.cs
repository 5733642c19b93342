using UnityEngine;

/// <summary>
/// One way of driving the battle camera: each fixed frame the camera controller asks the active
/// behaviour for the camera's new pose and field of view.
/// </summary>
public abstract class ACameraBehaviour : MonoBehaviour
{
	public virtual Vector3 LookAtTarget
	{
		get { return transform.position; }
	}

	public virtual Vector3 DesiredPosition
	{
		get { return transform.position; }
	}

	public virtual Quaternion DesiredRotation
	{
		get { return transform.rotation; }
	}

	public virtual float FOV
	{
		get { return 60f; }
	}

	/// <summary>
	/// Keeps the camera where it is; behaviours override it to move it
	/// </summary>
	public virtual void OnFixedUpdate(Transform cameraTransform, out Vector3 newPos, out Quaternion newRot, ref float fov)
	{
		newPos = cameraTransform != null ? cameraTransform.position : Vector3.zero;
		newRot = cameraTransform != null ? cameraTransform.rotation : Quaternion.identity;
	}

	/// <summary>
	/// Drops what the behaviour kept from earlier frames, so the next frame starts afresh
	/// </summary>
	public virtual void ResetCamera()
	{
	}
}
