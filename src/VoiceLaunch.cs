using UnityEngine;

/// <summary>
/// Held by each character's "Sounds/VOICE/CHARACTER_{id}/VoiceLaunch" prefab: the voice clips
/// played on an occasion, one list per occasion, picked by UISoundHelper.
/// </summary>
public class VoiceLaunch : MonoBehaviour
{
	/// <summary>
	/// Said when a card of the character is long-pressed.
	/// </summary>
	public AudioClip[] chara_launch;

	/// <summary>
	/// Said on the home screen.
	/// </summary>
	public AudioClip[] home_launch;

	/// <summary>
	/// The clips of the occasion named lengthType ("chara_launch", "home_launch"); null for an
	/// unknown name.
	/// </summary>
	public AudioClip[] ReturnAudioList(string lengthType)
	{
		switch (lengthType)
		{
			case "chara_launch":
				return chara_launch;
			case "home_launch":
				return home_launch;
			default:
				return null;
		}
	}
}
