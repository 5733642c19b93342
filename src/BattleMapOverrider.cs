using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug builds only: placed in the battle scene, its map names replace the quest's map groups.
/// </summary>
public class BattleMapOverrider : MonoBehaviour
{
	public List<string> BattleMapNames = new List<string>();
}
