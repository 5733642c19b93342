/*
 * Copies Target's field of view onto this object's Camera every late update; Awake disables the
 * component if either camera is missing.
 */
using UnityEngine;

public class FollowCameraProperties : MonoBehaviour
{
    public Camera Target;
    Camera Self;

    private void Awake()
    {
        Self = GetComponent<Camera>();
        enabled = (Self != null && Target != null);
    }

    private void LateUpdate()
    {
        if (Self != null && Target != null)
        {
            Self.fieldOfView = Target.fieldOfView;
        }
    }
}
