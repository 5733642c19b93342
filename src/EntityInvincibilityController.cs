/*
 * Counts invincibility locks for an entity and treats it as invincible while the count is above
 * zero. Locks are added and removed by StartInvincibility and StopInvincibility animation events,
 * by timed calls that expire through TimeManager, and by Reset. OnInvincibilityChange fires only
 * when the count leaves zero or returns to it, so nested locks raise no extra events.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(EntityController))]
public class EntityInvincibilityController: MonoBehaviour
{
    public event Action<bool> OnInvincibilityChange;

    private EntityController entityController;
    
    private int _invincibilityLock;
    private int _resetGeneration;
    public bool IsInvincible
    {
        get { return _invincibilityLock > 0;  }
    }

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    private void Start()
    {
        entityController.AnimationController.OnAnimationEvent += OnAnimationEvent;
    }

    public void Reset()
    {
        // Clearing first means the count ends at exactly one, held by a one-second timer.
        ResetInvincibility();
        SetInvincible(1f);
    }

    public void SetInvincible(float timer)
    {
        SetInvincible();
        // Each timed call adds one lock and later removes one, unless the count was reset in between.
        // Overlapping timers each hold their own lock.
        int generation = _resetGeneration;
        TimeManager.GetInstance.DoTimedAction(timer, () =>
        {
            if (generation == _resetGeneration)
            {
                UnsetInvincible();
            }
        });
    }

    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StartInvincibility)
        {
            SetInvincible();
        }
        else if (animEventType == AnimatorEventDispatcher.AnimEvents.StopInvincibility)
        {
            UnsetInvincible();
        }
    }

    public void SetInvincible()
    {
        int prevInvincibilityLock = _invincibilityLock;
        _invincibilityLock++;

        if (prevInvincibilityLock == 0 && _invincibilityLock > prevInvincibilityLock)
        {
            if (OnInvincibilityChange != null)
            {
                OnInvincibilityChange(IsInvincible);
            }
        }
    }

    public void UnsetInvincible()
    {
        int prevInvincibilityLock = _invincibilityLock;
        // Clamped at zero, so an unmatched StopInvincibility or extra unlock leaves the count at
        // zero and fires no event.
        _invincibilityLock = Mathf.Max(0, _invincibilityLock - 1);

        if (_invincibilityLock <= 0 && prevInvincibilityLock > _invincibilityLock)
        {
            if (OnInvincibilityChange != null)
            {
                OnInvincibilityChange(IsInvincible);
            }
        }
    }

	public void ResetInvincibility()
	{
		while(this.IsInvincible) 
		{
			UnsetInvincible();
		}
		// Bumped after unlocking so that timers started before the reset skip their unlock; with
		// two pending timers, both see a new generation and leave locks taken after the reset
		// alone.
		_resetGeneration++;
	}
}
