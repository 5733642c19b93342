using System.Collections;
using UnityEngine;

/// <summary>
/// The battle camera: follows the player with CameraBehaviour_Battle, plays scripted clips with
/// CameraBehaviour_Animation, and adds shakes and zooms on hits. CameraMapData is the loaded map's
/// camera data.
/// </summary>
public class BattleCameraController : SimpleSingleton<BattleCameraController>
{
	public CameraBehaviour_Battle BattleBehaviour;
	public CameraBehaviour_Animation AnimationBehaviour;

	/// <summary>
	/// The object the camera rides on (it holds a Rigidbody, so walls stop it)
	/// </summary>
	public GameObject BattleCameraObject;
	public Camera MainCamera;
	public Camera Camera_FXOrtho;

	#region Effects
	public float ShakeDuration = 0.2f;
	public float ShakeAmplitude = 0.1f;
	public float ZoomDuration = 0.2f;
	#endregion

	public MapData_Camera CameraMapData { get; private set; }

	public Transform CameraTransform
	{
		get { return BattleCameraObject != null ? BattleCameraObject.transform : transform; }
	}

	private float shakeTimer;
	private float zoomTimer;
	private float zoomValue;

	void Start()
	{
		if (ASingleton<BattleMapLoader>.HasInstance())
		{
			SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded += OnMapLoaded;
		}
		OnMapLoaded();
	}

	protected override void OnDestroy()
	{
		if (ASingleton<BattleMapLoader>.HasInstance())
		{
			SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded -= OnMapLoaded;
		}
		base.OnDestroy();
	}

	private void OnMapLoaded()
	{
		CameraMapData = FindObjectOfType<MapData_Camera>();
	}

	/// <summary>
	/// The clip's behaviour while a clip plays, else the follow behaviour
	/// </summary>
	private ACameraBehaviour CurrentBehaviour
	{
		get
		{
			if (AnimationBehaviour != null && AnimationBehaviour.IsInAnimation)
			{
				return AnimationBehaviour;
			}
			return BattleBehaviour;
		}
	}

	void FixedUpdate()
	{
		var behaviour = CurrentBehaviour;
		if (behaviour == null)
		{
			return;
		}

		Vector3 newPos;
		Quaternion newRot;
		float fov = MainCamera != null ? MainCamera.fieldOfView : behaviour.FOV;
		behaviour.OnFixedUpdate(CameraTransform, out newPos, out newRot, ref fov);

		if (shakeTimer > 0f)
		{
			shakeTimer -= Time.fixedDeltaTime;
			newPos += Random.insideUnitSphere * ShakeAmplitude;
		}
		if (zoomTimer > 0f)
		{
			zoomTimer -= Time.fixedDeltaTime;
			fov -= zoomValue;
		}

		CameraTransform.position = newPos;
		CameraTransform.rotation = newRot;
		if (MainCamera != null)
		{
			MainCamera.fieldOfView = fov;
		}
	}

	/// <summary>
	/// Plays a camera clip of that type (the given clip, else the map's or the default one); the
	/// coroutine ends with the clip. Null when there is no clip to play.
	/// </summary>
	public Coroutine PlayAnimation(CameraBehaviour_Animation.AnimationTypes animType, CameraAnimation cameraAnim, Transform target)
	{
		if (AnimationBehaviour != null && AnimationBehaviour.PlayAnimation(animType, cameraAnim, target))
		{
			return StartCoroutine(WaitForAnimation_IE());
		}
		return null;
	}

	private IEnumerator WaitForAnimation_IE()
	{
		// The clip starts in the same frame, so this waits at least one frame for its end.
		do
		{
			yield return null;
		}
		while (AnimationBehaviour.IsInAnimation);

		if (BattleBehaviour != null)
		{
			BattleBehaviour.ResetCamera();
		}
	}

	/// <summary>
	/// The follow camera snaps back onto its target next frame
	/// </summary>
	public void ResetCamera()
	{
		if (BattleBehaviour != null)
		{
			BattleBehaviour.ResetCamera();
		}
	}

	public void DoShake()
	{
		shakeTimer = ShakeDuration;
	}

	/// <summary>
	/// Narrows the field of view by that many degrees for a moment
	/// </summary>
	public void DoZoomEffect(float value)
	{
		zoomValue = value;
		zoomTimer = ZoomDuration;
	}
}
