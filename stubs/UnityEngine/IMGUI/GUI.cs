// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUIStyle, Event). The
// engine loop calls OnGUI on the active behaviours once a frame, after LateUpdate. Nothing is drawn:
// what the last pass drew (labels, buttons, toggles, text fields) is kept as text lines in
// GUIRecord, and a button or toggle answers pressed in the pass after GUIRecord.Press named it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What the immediate-mode GUI drew in the last frame, and the press for the next one.</summary>
	public static class GUIRecord
	{
		static List<string> lines = new List<string>();
		static List<string> drawing = new List<string>();
		static List<string> row;
		static int rowDepth;
		static string pendingPress;
		static int pendingSkip;

		/// <summary>The lines the last OnGUI pass drew; a horizontal group is one line.</summary>
		public static IReadOnlyList<string> Lines
		{
			get { return lines; }
		}

		/// <summary>Whether the last press found its button or toggle.</summary>
		public static bool LastPressFound { get; private set; }

		/// <summary>Presses, in the next OnGUI pass, the first button or toggle with this label (the index-th, from 0, of several).</summary>
		public static void Press(string label, int index = 0)
		{
			pendingPress = label;
			pendingSkip = index;
			LastPressFound = false;
		}

		internal static void RunPass(Action callOnGUI)
		{
			drawing = new List<string>();
			row = null;
			rowDepth = 0;
			Event.current = new Event();
			try
			{
				callOnGUI();
			}
			finally
			{
				Event.current = null;
				if (row != null)
					drawing.Add(string.Join("  ", row));
				row = null;
				rowDepth = 0;
				lines = drawing;
				pendingPress = null;
			}
		}

		internal static void Reset()
		{
			lines = new List<string>();
			pendingPress = null;
			LastPressFound = false;
		}

		internal static void Draw(string item)
		{
			if (row != null)
				row.Add(item);
			else
				drawing.Add(item);
		}

		internal static void BeginRow()
		{
			if (rowDepth++ == 0)
				row = new List<string>();
		}

		internal static void EndRow()
		{
			if (rowDepth == 0 || --rowDepth > 0)
				return;
			if (row.Count > 0)
				drawing.Add(string.Join("  ", row));
			row = null;
		}

		/// <summary>Whether this control is the one pressed this pass (only the one named by Press is).</summary>
		internal static bool TakePress(string label)
		{
			if (pendingPress == null || pendingPress != label || pendingSkip-- > 0)
				return false;
			pendingPress = null;
			LastPressFound = true;
			return true;
		}
	}

	public static class GUI
	{
		public static Color backgroundColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUIRecord.Draw(text);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecord.Draw(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUIRecord.Draw("[" + text + "]");
			return GUIRecord.TakePress(text);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			if (GUIRecord.TakePress(text))
				value = !value;
			GUIRecord.Draw((value ? "[on] " : "[off] ") + text);
			return value;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			GUIRecord.Draw("[text field] " + text);
			return text;
		}

		public static void Space(float pixels)
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			GUIRecord.BeginRow();
		}

		public static void EndHorizontal()
		{
			GUIRecord.EndRow();
		}

		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static GUILayoutOption MinWidth(float minWidth)
		{
			return new GUILayoutOption("MinWidth", minWidth);
		}

		public static GUILayoutOption MaxWidth(float maxWidth)
		{
			return new GUILayoutOption("MaxWidth", maxWidth);
		}

		public static GUILayoutOption MinHeight(float minHeight)
		{
			return new GUILayoutOption("MinHeight", minHeight);
		}

		public static GUILayoutOption MaxHeight(float maxHeight)
		{
			return new GUILayoutOption("MaxHeight", maxHeight);
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public FontStyle fontStyle { get; set; }
		public int fontSize { get; set; }
		public float fixedWidth { get; set; }
		public bool wordWrap { get; set; }
	}

	/// <summary>The GUI event being handled; there is one pass, and so one event, a frame.</summary>
	public sealed class Event
	{
		public static Event current { get; internal set; }

		/// <summary>Whether a control has taken the event.</summary>
		internal bool used;

		public void Use()
		{
			used = true;
		}
	}
}
