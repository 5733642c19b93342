/*
 * Tracks a single touch-driven control, ActionPanel, and provides helpers for the back button and
 * for hits on UI. Each Update checks for a press, then updates the position, then checks for a
 * release. A touch that begins outside any UI element and inside the main camera's viewport claims
 * the panel by finger ID. Later frames measure the drag from the origin point, and the panel is
 * released when that finger ends, is cancelled or disappears. Press and release raise the panel's
 * callbacks. The back button counts only when input is not ignored, the tutorial is finished and
 * the event has not been eaten this frame. LateUpdate resets the eaten flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;


public class InputManager : SimpleSingleton<InputManager>
{
    /// <summary>
    /// Holds the state of one gesture. FingerID ties it to a single touch, and positions are screen
    /// pixels until converted.
    /// </summary>
    public class InputPanel
    {
        public Vector3 InputDirectionInCentimeters
        {
            get
            {
                // Converts the pixel drag so that the distance reads the same on screens of
                // different density.
                Vector3 result = PixelToCentimeters(InputDirection);
                return result;
            }
        }

        public bool IsPressed;
        public int FingerID = InputManager.InvalidFingerID;
        public Vector3 OriginPoint = Vector3.zero;
        public Vector3 CurrentPoint = Vector3.zero;
        public Vector3 InputDirection = Vector3.zero;
        public float TimeAtPress;
        /// <summary>
        /// Seconds since the press. It is meaningful only while IsPressed, because TimeAtPress is
        /// not reset on release.
        /// </summary>
        public float PressedDuration
        {
            get
            {
                float result = Time.time - TimeAtPress;
                return result;
            }
        }

        public System.Action OnPress;
        public System.Action OnRelease;

    }

    public InputPanel ActionPanel = new InputPanel();

    public bool IgnoreInput { get; private set; }

    public const int DefaultButton = 0;
    public const int InvalidFingerID = -1;

    public const float BaseDPI = 160f;
    public const float INCHES_TO_CENTIMETERS = 2.54f;

    /// <summary>
    /// Set by EatBackButtonEvent and cleared in LateUpdate, so eating the event suppresses
    /// PressedBackButton for the rest of the current frame.
    /// </summary>
    private static bool isBackButtonEventEaten = false;

    /// <summary>
    /// Scratch Touch that each finger lookup overwrites.
    /// </summary>
    private Touch localTouch = new Touch();



    public static Vector3 PixelToCentimeters(Vector3 pixel)
    {

        // Screen.dpi below 10, including the 0 Unity reports when the DPI is unknown, falls back
        // to 160. Example: a drag of 320 pixels at 160 dpi is 2 inches, which is 5.08 cm. The z
        // value passes through unchanged.
        float dotPerInches = Screen.dpi < 10 ? BaseDPI : Screen.dpi;

        Vector3 centimeterPos = pixel;

        centimeterPos.x = centimeterPos.x / dotPerInches * INCHES_TO_CENTIMETERS;
        centimeterPos.y = centimeterPos.y / dotPerInches * INCHES_TO_CENTIMETERS;

        return centimeterPos;
    }

    public static bool PressedBackButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
			&& !SimpleSingleton<InputManager>.GetInstance.IgnoreInput
			&& !isBackButtonEventEaten
            && SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            return true;
        }

        return false;
    }

    public static void AllowMultiTouch(bool allow)
    {
        Input.multiTouchEnabled = allow;
    }

    public static void EatBackButtonEvent()
	{
		isBackButtonEventEaten = true;
	}

	public void SetIgnoreInput(bool ignoreInput)
	{
		IgnoreInput = ignoreInput;
	}


	/// <summary>
	/// A position counts as inside when its viewport coordinates lie in [0,1] on both axes, edges
	/// included. This relies on Camera.main being present.
	/// </summary>
	public static bool IsPositionInPanel(Vector2 inputPos)
	{
		Vector3 normViewportPos = Camera.main.ScreenToViewportPoint((Vector3)inputPos);

		if( normViewportPos.x < 0 || normViewportPos.x > 1 )
		{
			return false;
		}

		if( normViewportPos.y < 0 || normViewportPos.y > 1 )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns false, with a default Touch, when the finger is not among this frame's touches.
	/// </summary>
	private static bool GetTouchForFingerID(int fingerID, out Touch result)
	{
		result = new Touch();

		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			if(touch.fingerId == fingerID)
			{
				result = Input.touches[i];

				return true;
			}
		}

		return false;
	}

	private void setPanelPressed(InputPanel panel, Vector2 inputPosition)
	{
		panel.IsPressed = true;
		panel.OriginPoint = (Vector3)inputPosition;
		panel.CurrentPoint = panel.OriginPoint;
		panel.TimeAtPress = Time.time;

		if(panel.OnPress != null)
		{
			panel.OnPress();
		}
	}

	/// <summary>
	/// OnRelease runs before the points are zeroed, so handlers can still read the final drag and
	/// origin.
	/// </summary>
	private void setPanelReleased(InputPanel panel)
	{
		panel.IsPressed = false;

		if (panel.OnRelease != null)
		{
			panel.OnRelease();
		}

		panel.OriginPoint = Vector3.zero;
		panel.CurrentPoint = Vector3.zero;
		panel.InputDirection = Vector3.zero;
        panel.FingerID = InputManager.InvalidFingerID;
    }

	private void updatePanel(InputPanel panel, Vector2 inputPosition )
	{
		panel.CurrentPoint = (Vector3)inputPosition;
		// The direction is current minus origin with z forced to 0. Example: origin (100,50) and
		// current (130,10) give (30,-40).
		panel.InputDirection = panel.CurrentPoint - panel.OriginPoint;
        panel.InputDirection = new Vector3(panel.InputDirection.x, panel.InputDirection.y, 0f);
	}

	private void checkRelease(InputPanel panel)
	{
		if(panel.IsPressed)
		{
            // A finger that is no longer found counts as released, so a touch lost without an
            // Ended phase does not leave the panel pressed.
            bool foundResult = GetTouchForFingerID(panel.FingerID, out localTouch);
            if (foundResult == false ||
                (localTouch.phase == TouchPhase.Ended || localTouch.phase == TouchPhase.Canceled))
            {
                onReleaseMovePanel(panel);
            }
        }
	}

	/// <summary>
	/// Releases without looking at the touches, which still fires OnRelease if the panel was
	/// pressed.
	/// </summary>
	public void ForceRelease()
	{
		if( ActionPanel.IsPressed )
		{
			onReleaseMovePanel(ActionPanel);
		}
	}

	private void updateInput(InputPanel panel)
	{
		if( panel.IsPressed == false )
		{
			return;
		}

        bool found = GetTouchForFingerID(panel.FingerID, out localTouch);
        if (found)
        {
            updatePanel(panel, localTouch.position);
        }
    }

	private void onPress(InputPanel panel)
	{
		if( panel.IsPressed )
		{
			return;
		}

        // Relies on checkPress having just stored the finger ID of the new touch.
        bool found = GetTouchForFingerID(panel.FingerID, out localTouch);
        if (found)
        {
            setPanelPressed(panel, localTouch.position);
        }
    }

	private void onReleaseMovePanel(InputPanel panel)
	{
		if(panel.IsPressed == false)
		{
			return;
		}

		setPanelReleased(panel);
	}

	private static List<RaycastResult> tempRaycastResults = new List<RaycastResult>();

	/// <summary>
	/// Rounds to whole pixels. The result is true if any EventSystem raycaster hits something at
	/// that point, and false when there is no current EventSystem.
	/// </summary>
	public static bool IsPointerOverUI(float x, float y)
	{
		return IsPointerOverUI(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
	}

	public static bool IsPointerOverUI(int x, int y)
	{
		var eventData = new PointerEventData(EventSystem.current);
		eventData.position = new Vector2(x, y);


        // The shared static list is cleared before and after each query, so one query's hits never
        // carry into another.
        tempRaycastResults.Clear();

		if(EventSystem.current != null)
		{
		    EventSystem.current.RaycastAll(eventData, tempRaycastResults);
		}

		bool result = tempRaycastResults.Count > 0;

		tempRaycastResults.Clear();

		return result;
	}

	/// <summary>
	/// A touch that begins over UI ends the search for this frame rather than moving on to other
	/// touches. Otherwise the first touch that begins with an in-viewport result equal to
	/// shouldBeInMovePanel claims the panel.
	/// </summary>
	private void checkPress(InputPanel panel, bool shouldBeInMovePanel)
	{
		if (panel.IsPressed == false)
		{
			bool foundInput = false;
			for( int i = 0; i < Input.touchCount; i++ )
			{
				Touch touch = Input.GetTouch( i );
				if( touch.phase == TouchPhase.Began )
				{
					Vector2 inputSourcePosision = touch.position;

					if (IsPointerOverUI(inputSourcePosision.x, touch.position.y))
					{
						return;
					}

					if( IsPositionInPanel( touch.position ) == shouldBeInMovePanel )
					{
						panel.FingerID = touch.fingerId;
						onPress( panel );
						foundInput = true;
						break;
					}
				}
			}
		}

	}

	private void UpdatePanel(InputPanel panel, bool shouldBeInMovePanel)
	{
		// Press, update and release run in this order, so a touch that begins and ends within one
		// frame is pressed and released in the same Update.
		checkPress( panel, shouldBeInMovePanel );
		updateInput( panel );
		checkRelease( panel );
	}


	private void Update()
	{
		// Always passes true, so only touches inside the viewport can press the panel.
		UpdatePanel(ActionPanel, true);
	}
	
	
	private void LateUpdate()
	{
		isBackButtonEventEaten = false;
	}
	

	
}
