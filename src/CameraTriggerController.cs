/*
 * Per-zone data read by the battle camera on entry: blend speed and profile.
 */
using UnityEngine;

public class CameraTriggerController : MonoBehaviour
{
    public float TransitionSpeed = 1f;

    public CameraBehaviour_Battle.CameraProfile CameraProfile = new CameraBehaviour_Battle.CameraProfile();
}
