// Stand-in for the UniWebView 2.x plug-in: the web view component. A plain stand-in: it keeps its
// url and whether it is shown, and shows and loads nothing (no page, so OnLoadComplete and
// OnReceivedKeyCode are never raised here). The insets callback is typed object here because its
// type, UniWebViewEdgeInsets, is in the game's own copy of the plug-in's helpers.
using UnityEngine;

#pragma warning disable CS0067 // the events are never raised: nothing loads

public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}

public class UniWebView : MonoBehaviour
{
	public delegate object InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);

	public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;
	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedKeyCodeDelegate OnReceivedKeyCode;

	public string url;
	public bool backButtonEnable = true;
	public bool autoShowWhenLoadComplete;

	/// <summary>Stand-in: whether Show was called since the last Hide.</summary>
	public bool IsShown { get; private set; }

	/// <summary>Stand-in: the url of the last Load, null before one.</summary>
	public string LoadedURL { get; private set; }

	public void ForceInitialize()
	{
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	public void Load()
	{
		LoadedURL = url;
	}

	public void Stop()
	{
	}

	public void Show()
	{
		IsShown = true;
	}

	public void Hide()
	{
		IsShown = false;
	}
}
