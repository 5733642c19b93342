/*
 * Sets the Skybox material each time a map finishes loading, using a MapData_Skybox found in the
 * scene, or DefaultSkybox if none exists. The subscription lasts only while this component is
 * enabled.
 */
using UnityEngine;

public class SkyboxLoader : MonoBehaviour
{
    public Skybox Skybox;
    public Material DefaultSkybox;

    private void OnEnable()
    {
        SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded += RefreshSkybox;
    }

    private void OnDisable()
    {
        if (BattleMapLoader.HasInstance())
        {
            SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded -= RefreshSkybox;
        }
    }

    private void RefreshSkybox()
    {
        // If several exist, only the one returned by FindObjectOfType is used.
        var current = GameObject.FindObjectOfType<MapData_Skybox>();
        if (current != null)
        {
            Skybox.material = current.SkyboxMaterial;
        }
        else
        {
            Skybox.material = DefaultSkybox;
        }
    }
}
