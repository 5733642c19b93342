/*
 * Caches its transform for a gameplay point and exposes Unity's isActiveAndEnabled through an
 * explicit IGameplayPoint member.
 */
using UnityEngine;

public abstract class AGamePlayPoint : MonoBehaviour, IGameplayPoint
{

    public Transform LocalTransform { get; private set; }

    protected virtual void Awake()
    {
        this.LocalTransform = this.transform;
    }

    bool IGameplayPoint.isActiveAndEnabled
    {
        get
        {
            return this.isActiveAndEnabled;
        }
    }
}
