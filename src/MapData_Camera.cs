using UnityEngine;

/// <summary>
/// Placed in a stage scene: the camera data of that map, its own intro clip if it has one.
/// </summary>
public class MapData_Camera : MonoBehaviour
{
	public CameraAnimation IntroClip;
}
