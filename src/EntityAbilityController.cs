/*
 * Tracks per-action lock counts for an entity so that several separate systems can block the same
 * action at once. An action is allowed only while its counter is zero, and stealth works the other
 * way, active while its counter is above zero. Each Lock or Set call raises a counter by one and
 * each matching Unlock or Unset lowers it, never below zero, so callers must pair them. Only the
 * skill counter notifies listeners when it changes.
 */
using System;
using UnityEngine;

public class EntityAbilityController : MonoBehaviour
{
    /// <summary>
    /// Counts outstanding attack locks. With two lockers the count is 2, and one unlock leaves 1,
    /// so CanAttack stays false until both have released.
    /// </summary>
    private int _attackLock;
    public bool CanAttack { get { return _attackLock == 0; } }

    private int _moveLock;
    public bool CanMove { get { return _moveLock == 0; } }

    private int _dodgeLock;
    public bool CanDodge { get { return _dodgeLock == 0; } }


    private int _guardLock;
    public bool CanGuard { get { return _guardLock == 0; } }

    private int _skillLock;
    public bool CanUseSkill { get { return _skillLock == 0; } }

    public event Action OnUpdateSkillLock;

    private int _autoTargetLock;
    public bool CanAutoTarget { get { return _autoTargetLock == 0; } }

    private int _stealthLock;
    public bool IsStealth { get { return _stealthLock > 0; } }

    private int _switchCharaLock;
    public bool CanSwitchCharacter { get { return _switchCharaLock == 0; } }

    public void LockAttack()
    {
        _attackLock++;
    }

    public void UnlockAttack()
    {
        // Clamped at zero, so an unpaired unlock cannot push the count negative. A single later
        // lock still blocks the action.
        _attackLock = Mathf.Max(0, _attackLock - 1);
    }

    public void LockMove()
    {
        _moveLock++;
    }

    public void UnlockMove()
    {
        _moveLock = Mathf.Max(0, _moveLock - 1);
    }

    public void LockDodge()
    {
        _dodgeLock++;
    }

    public void UnlockDodge()
    {
        _dodgeLock = Mathf.Max(0, _dodgeLock - 1);
    }

    public void LockGuard()
    {
        _guardLock++;
    }

    public void UnlockGuard()
    {
        _guardLock = Mathf.Max(0, _guardLock - 1);
    }

    public void LockSkill()
    {
        _skillLock++;

        // Raised after every lock and every unlock, including an unlock that the clamp leaves at
        // zero.
        if (OnUpdateSkillLock != null)
            OnUpdateSkillLock();
    }

    public void UnlockSkill()
    {
        _skillLock = Mathf.Max(0, _skillLock - 1);

        if (OnUpdateSkillLock != null)
            OnUpdateSkillLock();
    }

    public void LockAutoTarget()
    {
        _autoTargetLock++;
    }

    public void UnlockAutoTarget()
    {
        _autoTargetLock = Mathf.Max(0, _autoTargetLock - 1);
    }

    public void SetStealth()
    {
        _stealthLock++;
    }

    public void UnsetStealth()
    {
        _stealthLock = Mathf.Max(0, _stealthLock - 1);
    }

    public void LockSwitchCharacter()
    {
        _switchCharaLock++;
    }

    public void UnlockSwitchCharacter()
    {
        _switchCharaLock = Mathf.Max(0, _switchCharaLock - 1);
    }
}
