/*
 * Sets Time.timeScale either at once or by a lerp over real time, and resets it to 1 after a
 * single-mode scene load and when the manager is destroyed. The component is enabled only while a
 * lerp runs, so Update, and the scene-load subscription made in OnEnable, are live only during a
 * lerp. DoTimedAction runs a callback after a delay.
 */
using UnityEngine;
using System.Collections;

public class TimeManager : MonoSingleton<TimeManager>
{
	public static float DefaultScale = 1f;
	public const float DefaultLerpTime = 0.2f;

	public static float DeltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}

	public static float UnscaledDeltaTime
	{
		get
		{
			return Time.unscaledDeltaTime;
		}
	}

	public float TargetTimeScale
	{
		get;
		private set;
	}

	private float startScale;
	private float timer;
	private float lerpTime;

    protected override void Awake ()
    {
        base.Awake ();

		TargetTimeScale = 1f;
        enabled = false;
    }

	void OnEnable ()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	void OnDisable ()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}

	void SceneManager_sceneLoaded (UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		if (mode == UnityEngine.SceneManagement.LoadSceneMode.Single)
		{
			SetTimeScale (1f, 0f);
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		SetTimeScale (1f, 0f);
	}

	public void SetTimeScale (float timeScale)
	{
		SetTimeScale(timeScale, 0f);
	}

	public void SetTimeScale (float timeScale, float lerpTimer)
	{
		if(lerpTimer <= float.Epsilon)
		{
			TargetTimeScale = timeScale;
            Time.timeScale = timeScale;
		}
		else
		{
			TargetTimeScale = timeScale;
			startScale = Time.timeScale;
			timer = 0f;
			lerpTime = lerpTimer;
			enabled = true;
		}
	}

	private void UpdateScaleLerp ()
	{
		// Unscaled delta lets the lerp advance even as timeScale drops toward 0. Going from 1 to 0
		// over 0.2 s, timeScale is 0.5 at 0.1 s; at 0.2 s it snaps to the target and the component
		// disables itself.
		timer += Time.unscaledDeltaTime;
		if (lerpTime > 0f)
		{
			Time.timeScale = Mathf.Lerp (startScale, TargetTimeScale, timer / lerpTime);
		}

		if (timer >= lerpTime)
		{
			Time.timeScale = TargetTimeScale;

			enabled = false;
		}
	}

    public Coroutine DoTimedAction (float delay, System.Action action)
    {
        return StartCoroutine (DelayedAction_IE (delay, action));
    }

    IEnumerator DelayedAction_IE (float delay, System.Action action)
    {
        // WaitForSeconds counts scaled time, so a delay of 1 takes 2 real seconds at timeScale
        // 0.5.
        yield return new WaitForSeconds (delay);
        if (action != null) action ();
    }

    void Update ()
    {
        UpdateScaleLerp();
    }
}
