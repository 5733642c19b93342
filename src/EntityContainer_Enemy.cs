/*
 * Records whether an enemy container is essential, through a single flag.
 */
using UnityEngine;

public class EntityContainer_Enemy : Photon.MonoBehaviour
{
    public bool IsEssential { get; private set; }

    public void SetEssential(bool isEssential)
    {
        IsEssential = isEssential;
    }
}
