using System;
using UnityEngine;

/// <summary>
/// The player's character panel. ColorInfos is how a status tints it.
/// </summary>
public class PlayerUIController : MonoBehaviour
{
	[Serializable]
	public class ColorInfos
	{
		public Color Color = Color.white;
		public float Duration;
	}
}
