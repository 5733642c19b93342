using UnityEngine;

/// <summary>
/// Placed in a stage scene: the skybox the battle camera shows on that map.
/// </summary>
public class MapData_Skybox : MonoBehaviour
{
	public Material SkyboxMaterial;
}
