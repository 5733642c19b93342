using System;

/// <summary>
/// One page of a tutorial explanation: the localization key of its text and where its frame and
/// its navigator are placed on the screen.
/// </summary>
[Serializable]
public class TutorialDialog
{
	/// <summary>
	/// Where the dialog frame stands.
	/// </summary>
	public enum FrameAnchors
	{
		Center,
		Top,
	}

	/// <summary>
	/// Which side of the frame the navigator stands on.
	/// </summary>
	public enum NaviAnchors
	{
		Left,
		Right,
	}

	/// <summary>
	/// The Localization key of the text.
	/// </summary>
	public string ContentKey;
	public FrameAnchors FrameAnchor;
	public NaviAnchors NaviAnchor;
}
