// Stand-in for the UITweener tweeners (UITweener, TweenPosition, TweenColor): a tween moves its
// factor from 0 to 1 (forward) or back (reverse) over its duration in unscaled time, each frame,
// and applies it to its value. A blank UITweener placed in a scene tweens no value.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a factor between 0 and 1 by unscaled frame time over duration, after the delay, and passes
/// it through Sample to the subclass's OnUpdate; Once stops at an end, disables itself and runs
/// onFinished, PingPong turns back, Loop wraps forward past 1.
/// </summary>
public class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float direction = 1f;
	float delayLeft;

	public float tweenFactor
	{
		get { return factor; }
		set { factor = Mathf.Clamp01(value); }
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		delayLeft = delay;
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		factor = direction > 0f ? 0f : 1f;
		Sample(factor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected virtual void OnUpdate(float factor, bool isFinished)
	{
	}

	void Update()
	{
		if (delayLeft > 0f)
		{
			delayLeft -= Time.unscaledDeltaTime;
			return;
		}
		float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
		factor += step * direction;
		bool finished = false;
		if (style == Style.Loop && factor > 1f)
			factor -= 1f;
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = Mathf.Clamp01(factor);
			direction = -direction;
		}
		else if (style == Style.Once && (factor >= 1f || factor <= 0f))
		{
			factor = Mathf.Clamp01(factor);
			finished = true;
		}
		Sample(factor, finished);
		if (finished)
		{
			enabled = false;
			foreach (EventDelegate callback in onFinished.ToArray())
				callback.Execute();
		}
	}
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public void Execute()
	{
		callback();
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		var graphic = GetComponent<UnityEngine.UI.Graphic>();
		if (graphic != null)
			graphic.color = Color.Lerp(from, to, factor);
	}
}
