using UnityEngine;

/// <summary>
/// A point of the battle map that guidance can lead to: a warp to the next map, a safe area, an
/// objective item or an interest point.
/// </summary>
public interface IGameplayPoint
{
	bool isActiveAndEnabled { get; }

	Transform LocalTransform { get; }
}
