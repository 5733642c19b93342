// Stand-in for the Unity engine: Input, set by the Player's script. The pointer is mouse button 0
// and one touch (finger 0) together: a tap is down for one frame and up the next; a held pointer
// stays down (Stationary, or Moved when moved) until it is released; a key is down for one frame.
// Positions are screen pixels from the bottom-left corner, as Input.mousePosition gives them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		static bool releaseNextFrame;

		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;

		/// <summary>Presses mouse button 0 (and one touch) at the given screen point for this frame.</summary>
		public static void Tap(Vector2 position)
		{
			PointerDown(position);
			releaseNextFrame = true;
		}

		/// <summary>Puts the pointer down at the point; it stays down until PointerUp.</summary>
		public static void PointerDown(Vector2 position)
		{
			mousePosition = position;
			keysDown.Add(KeyCode.Mouse0);
			keysHeld.Add(KeyCode.Mouse0);
			releaseNextFrame = false;
			touchList.Clear();
			touchList.Add(new Touch { fingerId = 0, position = position, phase = TouchPhase.Began, tapCount = 1 });
		}

		/// <summary>Moves the held pointer to the point for the next frame.</summary>
		public static void PointerMove(Vector2 position)
		{
			if (touchList.Count == 0)
				return;
			Touch touch = touchList[0];
			touch.deltaPosition = position - touch.position;
			touch.position = position;
			if (touch.phase != TouchPhase.Began)
				touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
			touchList[0] = touch;
			mousePosition = position;
		}

		/// <summary>Lifts the held pointer at the point: the next frame sees it end.</summary>
		public static void PointerUp(Vector2 position)
		{
			if (touchList.Count == 0)
				return;
			PointerMove(position);
			Touch touch = touchList[0];
			touch.phase = TouchPhase.Ended;
			touchList[0] = touch;
			keysDown.Remove(KeyCode.Mouse0);
			keysHeld.Remove(KeyCode.Mouse0);
			keysUp.Add(KeyCode.Mouse0);
		}

		/// <summary>Presses a key for this frame.</summary>
		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
			keysHeld.Add(key);
		}

		internal static void EndFrame()
		{
			keysUp.Clear();
			foreach (KeyCode key in keysDown)
			{
				if (key == KeyCode.Mouse0 && touchList.Count > 0)
					continue;
				keysHeld.Remove(key);
				keysUp.Add(key);
			}
			keysDown.Clear();
			if (touchList.Count == 0)
				return;
			Touch touch = touchList[0];
			if (touch.phase == TouchPhase.Ended)
			{
				touchList.Clear();
				return;
			}
			if (releaseNextFrame)
			{
				releaseNextFrame = false;
				touch.phase = TouchPhase.Ended;
				keysHeld.Remove(KeyCode.Mouse0);
				keysUp.Add(KeyCode.Mouse0);
			}
			else
				touch.phase = TouchPhase.Stationary;
			touch.deltaPosition = Vector2.zero;
			touchList[0] = touch;
		}

		internal static void Reset()
		{
			keysDown.Clear();
			keysUp.Clear();
			keysHeld.Clear();
			touchList.Clear();
			releaseNextFrame = false;
		}

		public static int touchCount
		{
			get { return touchList.Count; }
		}

		public static Touch[] touches
		{
			get { return touchList.ToArray(); }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return keysDown.Contains(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return keysUp.Contains(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButton(int button)
		{
			return keysHeld.Contains(KeyCode.Mouse0 + button);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}
	}
}
