using UnityEngine;

/// <summary>
/// Camera data of a character model: the animations played when a battle starts with it and
/// when it wins.
/// </summary>
public class ModelCameraInfos : MonoBehaviour
{
    public CameraAnimation IntroClip;
    public CameraAnimation VictoryClip;
}
