using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Raises onLongPress once when the pointer stays down on this object for DurationTime seconds.
/// Lifting the pointer, leaving the object or a second finger cancels the press.
/// </summary>
public class LongPressEventTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	[Tooltip("How long must pointer be down on this object to trigger a long press")]
	public float DurationTime = 0.5f;

	public UnityEvent onLongPress = new UnityEvent();

	private bool isPointerDown = false;
	private bool longPressTriggered = false;
	private float timePressStarted;

	void Update()
	{
		if (isPointerDown && !longPressTriggered)
		{
			if (Input.touchCount > 1)
			{
				isPointerDown = false;
				return;
			}

			if (Time.time - timePressStarted >= DurationTime)
			{
				longPressTriggered = true;
				onLongPress.Invoke();
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		timePressStarted = Time.time;
		isPointerDown = true;
		longPressTriggered = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isPointerDown = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isPointerDown = false;
	}

	/// <summary>
	/// A press in progress is dropped when the object is switched off, e.g. a pooled entry hidden
	/// while held.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		isPointerDown = false;
	}
}
