using UnityEngine;

/// <summary>
/// Something an attack does when it starts (AAttack.Reset calls every one on the attack's object),
/// before any hit
/// </summary>
public abstract class AHitLaunch : MonoBehaviour
{
	public abstract void OnLaunch(EntityController from);
}
