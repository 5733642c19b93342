/*
 * Fires onPress once when a pointer goes down on this UI element and, if it stays down longer than
 * TimeUntilRepeatStart, keeps firing it at an interval that shrinks from SlowTimeBetweenRepeat
 * toward FastTimeBetweenRepeat. The pointer handlers set and clear the press state, and Update
 * polls it each frame to turn elapsed time into repeat calls; release, exit or a second touch ends
 * the press.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LongPressRepeatTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	[Tooltip("How long must pointer be down on this object before starting repeat")]
	public float TimeUntilRepeatStart = 0.5f;
	public float SlowTimeBetweenRepeat = 0.1f;
	public float FastTimeBetweenRepeat = 0.01f;
	public AnimationCurve Curve = AnimationCurve.Linear(0, 0, 1, 1);

	public UnityEvent onPress = new UnityEvent();

	private bool isPointerDown = false;
	private bool isInRepeat = false;
	private float totalRepeatTime;
	private float repeatTime;
	private float timePressStarted;

	void Update() 
	{
		if (isPointerDown) 
		{
			if(Input.touchCount > 1)
			{
				isPointerDown = false;
			}


			if (!isInRepeat) 
			{
				if (Time.time - timePressStarted > TimeUntilRepeatStart) 
				{
					repeatTime = 0.0f;
					totalRepeatTime = 0.0f;
					isInRepeat = true;
					onPress.Invoke();
				}
			} 
			else 
			{
				totalRepeatTime += Time.deltaTime;
				repeatTime += Time.deltaTime;

				// Clamp01 means the curve is read only over the first second of repeating. With
				// the linear default, at 0.5 s the interval is Lerp(0.1, 0.01, 0.5) = 0.055 s, and
				// after 1 s it stays at the fast value.
				float curveValue = Curve.Evaluate(Mathf.Clamp01(totalRepeatTime));
				float timeBetweenRepeat = Mathf.Lerp(SlowTimeBetweenRepeat, FastTimeBetweenRepeat, curveValue);
				// A long frame can fire several presses here to catch up, and repeatTime keeps the
				// leftover time.
				while (repeatTime >= timeBetweenRepeat)
				{
					repeatTime -= timeBetweenRepeat;
					onPress.Invoke ();
				}
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData) 
	{
		timePressStarted = Time.time;
		isPointerDown = true;
		isInRepeat = false;
		repeatTime = 0.0f;
		totalRepeatTime = 0.0f;
		onPress.Invoke ();
	}

	public void OnPointerUp(PointerEventData eventData) 
	{
		isPointerDown = false;
		isInRepeat = false;
	}

	public void OnPointerExit(PointerEventData eventData) 
	{
		isPointerDown = false;
		isInRepeat = false;
	}
}
