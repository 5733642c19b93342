using UnityEngine;

/// <summary>
/// A place of the battle map where something appears; its transform gives the position and facing.
/// </summary>
public abstract class ASpawnPoint : MonoBehaviour
{
	public Transform LocalTransform
	{
		get { return transform; }
	}
}
