/*
 * Base for end-of-battle conditions: Update runs the subclass hook, then stores DoCheck's result
 * in IsVerified.
 */
using UnityEngine;

public abstract class AEndGameCondition
{
    public bool IsVerified { get; private set; }

    public virtual void OnLevelLoaded() { }

    protected abstract bool DoCheck();

    protected virtual void OnUpdate() { }

    public void Update()
    {
        OnUpdate();

        IsVerified = DoCheck();
    }
}
