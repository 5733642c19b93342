/*
 * Plays character voice lines through SoundManager and stops all playing voices first. A clip can
 * be chosen by a numbered file name built from the character ID, or from a named list in the
 * character's VoiceLaunch prefab, which is loaded asynchronously.
 */
using System.Collections;
using UnityEngine;

public class UISoundHelper : MonoBehaviour{
	/// <summary>
	/// Voice lines of the menus; each value is the number of the line, as for VoicePlay(int, int).
	/// </summary>
	public enum VoiceType
	{
		START = 4,
	}

	public static void VoicePlay(int charaID, VoiceType voiceType)
	{
		VoicePlay(charaID, (int)voiceType);
	}

	public static void VoicePlay(int charaID, AudioEnum_Voice voice)
	{
		VoicePlay(charaID, (int)voice);
	}

	public static void VoicePlay(int charaID, int voicetype)
	{
		SoundManager.StopAllVoice();
		string dirName = string.Format("{0}{1}", "VOICE/CHARACTER_", charaID);
		// Example: character 12 and voice 4 give directory VOICE/CHARACTER_12 and file u_1204,
		// because the number is padded to two digits.
		string file_name = string.Format ("{0}{1}{2:00}", "u_", charaID, voicetype);
		
		SoundManager.PlayVoice (dirName,file_name);
	}

	public static Coroutine VoicePlay(int charaID, string lengthType)
	{
		// Character IDs of 0 or less start nothing and return null.
		if (charaID >0)
			return MonoSingleton<SoundManager>.GetInstance.StartCoroutine(VoicePlay_IE(charaID, lengthType, -1));
		return null;
	}

	public static Coroutine HomeVoicePlay(int charaID, int voiceNum)
	{
		if (charaID > 0)
			return MonoSingleton<SoundManager>.GetInstance.StartCoroutine(VoicePlay_IE(charaID, "home_launch", voiceNum));
		return null;
	}

	public static IEnumerator VoicePlay_IE( int charaID, string lengthType, int voiceIndex )
	{
		SoundManager.StopAllVoice();
		string fileName = string.Format( "{0}{1}", "VOICE/CHARACTER_", charaID );
		AssetBundleLoadAssetOperation<GameObject> operation = AssetLoader.LoadAssetAsync<GameObject>( "Sounds/" + fileName + "/VoiceLaunch");

		yield return operation;

		GameObject prefab = operation.GetAsset<GameObject>();
		// Missing prefab, component or clips end the coroutine without playing anything.
		if( prefab == null )
		{
			yield break;
		}

		VoiceLaunch voiceLaunch = prefab.GetComponent<VoiceLaunch>();
		if(voiceLaunch == null)
		{
			yield break;
		}

		AudioClip[] clips = prefab.GetComponent<VoiceLaunch>().ReturnAudioList(lengthType);
		if (clips == null || clips.Length == 0)
			yield break;
		AudioClip clip = null;
		// -1, as passed by VoicePlay(int, string), picks a random clip from the list; other values
		// are used as the index directly.
		if (voiceIndex >= 0)
		{
			clip = clips[voiceIndex];
		}
		else
		{
			clip = clips[Random.Range (0, clips.Length)];
		}

		if (clip != null)
			SoundManager.PlayVoice (clip);
	}
}
