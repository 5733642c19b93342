using System.Collections.Generic;

/// <summary>
/// The shared transition of each type set on a UIMenuTweener.
/// </summary>
public static class TweenTransitionContainer
{
	private static readonly Dictionary<UIMenuTweener.TweenTransitionTypes, ATweenTransition> transitions = new Dictionary<UIMenuTweener.TweenTransitionTypes, ATweenTransition>()
	{
		{ UIMenuTweener.TweenTransitionTypes.Alpha,		new TweenTransition_Alpha() },
		{ UIMenuTweener.TweenTransitionTypes.Translate,	new TweenTransition_Translate() },
		{ UIMenuTweener.TweenTransitionTypes.Scale,		new TweenTransition_Scale() },
	};

	/// <summary>
	/// Null for None (the menu then shows or hides at once).
	/// </summary>
	public static ATweenTransition GetTransition(UIMenuTweener.TweenTransitionTypes transitionType)
	{
		ATweenTransition transition;
		if (transitions.TryGetValue(transitionType, out transition))
		{
			return transition;
		}
		return null;
	}
}
