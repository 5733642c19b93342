/*
 * Plays the player's victory sequence. It loads the character's victory voice and victory model,
 * places the model at the SpawnPoint_Victory, hides the battle UI and plays the win jingle. It
 * then runs the camera animation, a delayed voice and a delayed victory cut-in together. The whole
 * run holds for at least MinTime seconds of real time. IsInAnimation keeps a second run from
 * starting while one is in progress.
 */
using UnityEngine;
using System.Collections;

public class BattleVictoryAnimationController : MonoBehaviour
{
	public bool IsInAnimation { get; private set; }

	/// <summary>
	/// Voice and cut-in delays count from the start of the camera animation and use scaled time
	/// (WaitForSeconds), while MinTime is checked against real time.
	/// </summary>
	const float DelayBeforeVoice = 2.5f;
	const float DelayBeforeCutIn = 4f;
	const float MinTime = 6f;

	public void OnTap_LaunchVictoryAnimation()
	{
		LaunchVictoryAnimation();
	}

	[ContextMenu("Launch Anim")]
	public Coroutine LaunchVictoryAnimation()
	{
		// Returns null while a run is in progress, so a tap during the animation does nothing.
		if (!IsInAnimation)
		{
			return StartCoroutine( VictoryAnimation_IE() );
		}
		return null;
	}

	IEnumerator VictoryAnimation_IE()
	{
		IsInAnimation = true;

		SpawnPoint_Victory victoryPoint = FindObjectOfType<SpawnPoint_Victory>();
		
		// The start time is taken before any asset loading, so load time counts toward MinTime.
		float startTime = Time.realtimeSinceStartup;

		// Without a victory spawn point the flag is cleared and nothing is played.
		if (victoryPoint == null)
		{
			IsInAnimation = false;
			yield break;
		}

		int modelID = 0;
		int voiceID = 0;

		var entity = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer;
		modelID = entity.Entity.ModelCharacter.model_id;
		voiceID = entity.Entity.ModelCharacter.voice_id;

		AudioClip victoryVoice = null;
		// A voice id of 0 or less skips the voice, leaving the clip null so PlayVoice_IE ends at
		// once.
		if (voiceID > 0)
		{
			string voicePath = EntityVoiceController.GetVoicePathForVoiceID(voiceID);
			// The {1:00} format pads the enum value to two digits, e.g. a value of 3 appends "03"
			// to the voice path.
			string assetPath = string.Format( "{0}{1:00}", voicePath, (int)EntityVoiceController.eBattle.Victory );

			var operation = AssetLoader.LoadAssetAsync<AudioClip>(assetPath);
			yield return operation;
			victoryVoice = operation.GetAsset<AudioClip>();
		}
        
		if (modelID > 0)
		{
			// The model id fills both placeholders, e.g. id 12 gives
			// "Models_Characters/12/12_VictoryModel".
			string path = string.Format("Models_Characters/{0}/{0}_VictoryModel", modelID);
			var operation = AssetLoader.LoadAssetAsync<GameObject>(path);
			yield return operation;

			var victoryObjPrefab = operation.GetAsset<GameObject>();
			
			GameObject victoryObj = null;

			if (victoryObjPrefab != null)
			{
				victoryObj = Instantiate(victoryObjPrefab);
			}
			else
			{
				Debug.LogError("No victory model at : " + path);
			}

			// If the model is missing, the UI is left visible and the run ends without camera,
			// voice or cut-in.
			if (victoryObj != null)
			{
				if (BattleUIController.HasInstance())
				{
					SimpleSingleton<BattleUIController>.GetInstance.SetUIVisible(false);
				}

				SoundManager.PlayJingle(Constants.JingleType.Win);

				victoryObj.transform.position = victoryPoint.LocalTransform.position;
				victoryObj.transform.forward = victoryPoint.LocalTransform.forward;

				CameraAnimation animClip = null;
				var cameraInfos = victoryObj.GetComponent<ModelCameraInfos>();

				if (cameraInfos != null)
				{
					animClip = cameraInfos.VictoryClip;
				}
				
				yield return null;

				victoryObj.GetComponent<ModelInfos>().Animator.SetTrigger("Reset");

				// The camera, voice and cut-in routines start in the same frame; only the camera
				// and the voice are awaited, and the cut-in runs on by itself.
				var cameraCoroutine = SimpleSingleton<BattleCameraController>.GetInstance.PlayAnimation(CameraBehaviour_Animation.AnimationTypes.Victory, animClip, victoryPoint.LocalTransform);
				var voiceRoutine = StartCoroutine( PlayVoice_IE(victoryVoice) );
				StartCoroutine( PlayCutIn_IE() );
				yield return cameraCoroutine;
				yield return voiceRoutine;

				// Pads the run out to MinTime, e.g. if loading and playback took 4.5 s, this waits
				// about 1.5 s more.
				while (Time.realtimeSinceStartup - startTime < MinTime)
				{
					yield return null;
				}
			}
		}

		IsInAnimation = false;
	}

	IEnumerator PlayVoice_IE(AudioClip victoryVoice)
	{
		if (victoryVoice != null)
		{
			yield return new WaitForSeconds(DelayBeforeVoice);
			AudioSource audioSource = SoundManager.PlayVoice(victoryVoice);
			if (audioSource != null)
			{
				while(audioSource.isPlaying)
				{
					yield return null;
				}
			}
		}
	}

	IEnumerator PlayCutIn_IE()
	{
		// The cut-in is skipped entirely when no BattleCutInManager exists in the scene.
		if ( ASingleton<BattleCutInManager>.HasInstance() )
		{
			yield return new WaitForSeconds(DelayBeforeCutIn);
			SimpleSingleton<BattleCutInManager>.GetInstance.PlayCutIn(BattleCutInManager.BattleCutIns.Victory);
		}
	}
}
