using UnityEngine;

/// <summary>
/// An area a hero has to reach: IsTriggered once a hero's collider has entered it.
/// </summary>
public class SafeArea : AGamePlayPoint
{
	public bool IsTriggered { get; private set; }

	void OnTriggerEnter(Collider other)
	{
		var entity = other.GetComponentInParent<EntityController>();
		if (entity != null && entity.Container != null && entity.Container.Faction == AEntityContainer.Factions.Heroes)
		{
			IsTriggered = true;
		}
	}
}
