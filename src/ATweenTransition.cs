using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// One kind of menu transition played by UIMenuTweener (fade, slide, zoom). A transition keeps no
/// state between runs, so TweenTransitionContainer hands one shared instance to every menu.
/// </summary>
public abstract class ATweenTransition
{
	/// <summary>Seconds a transition lasts, in unscaled time.</summary>
	public const float Duration = 0.25f;

	/// <summary>
	/// Where a menu's transform sits when it is fully shown, taken the first time a transition
	/// moves it: slides and zooms are relative to it.
	/// </summary>
	protected class RestPose
	{
		public Vector3 localPosition;
		public Vector3 localScale;
	}

	private static readonly ConditionalWeakTable<Transform, RestPose> restPoses = new ConditionalWeakTable<Transform, RestPose>();

	protected static RestPose GetRestPose(Transform target)
	{
		RestPose pose;
		if (!restPoses.TryGetValue(target, out pose))
		{
			pose = new RestPose { localPosition = target.localPosition, localScale = target.localScale };
			restPoses.Add(target, pose);
		}
		return pose;
	}

	/// <summary>
	/// Open, ReplaceToSelf and ReplaceFromSelfInverted bring the menu in; the others take it out.
	/// </summary>
	public static bool IsEntering(UIMenu.AnimationTypes animType)
	{
		switch (animType)
		{
			case UIMenu.AnimationTypes.Open:
			case UIMenu.AnimationTypes.ReplaceToSelf:
			case UIMenu.AnimationTypes.ReplaceFromSelfInverted:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Side the menu goes to or comes from, in screen widths: a replaced menu leaves to the left
	/// (-1) and comes back from there, its replacement comes from the right (+1) and goes back
	/// there. Open and Close have none (0).
	/// </summary>
	public static int GetSide(UIMenu.AnimationTypes animType)
	{
		switch (animType)
		{
			case UIMenu.AnimationTypes.ReplaceFromSelf:
			case UIMenu.AnimationTypes.ReplaceFromSelfInverted:
				return -1;
			case UIMenu.AnimationTypes.ReplaceToSelf:
			case UIMenu.AnimationTypes.ReplaceToSelfInverted:
				return 1;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Plays the transition on the menu; yield on the result to wait for its end. With skip the
	/// menu takes its end state at once and null is returned.
	/// </summary>
	public Coroutine DoTransition(UIMenu menu, UIMenu.AnimationTypes animType, bool skip)
	{
		if (menu == null) return null;

		if (skip || !menu.gameObject.activeInHierarchy)
		{
			Finish(menu, animType);
			return null;
		}
		return menu.StartCoroutine(DoTransition_IE(menu, animType));
	}

	private IEnumerator DoTransition_IE(UIMenu menu, UIMenu.AnimationTypes animType)
	{
		int serial = menu.AnimationSerial;

		Sample(menu, animType, 0f);

		float timer = 0f;
		while (timer < Duration)
		{
			yield return null;

			// A newer animation of the menu takes over.
			if (menu == null || menu.AnimationSerial != serial) yield break;

			timer += Time.unscaledDeltaTime;
			Sample(menu, animType, Mathf.Clamp01(timer / Duration));
		}

		Finish(menu, animType);
	}

	/// <summary>
	/// End state. A menu taken out ends hidden (its Canvas off, as UIMenu leaves it once
	/// deactivated) and back in its shown pose, since the next transition may be of another kind,
	/// or none.
	/// </summary>
	private void Finish(UIMenu menu, UIMenu.AnimationTypes animType)
	{
		if (!IsEntering(animType) && menu.Canvas != null)
		{
			menu.Canvas.enabled = false;
		}
		Apply(menu, animType, 1f);
	}

	/// <summary>
	/// Applies the state at the given progress of the transition (0 start, 1 end), eased.
	/// </summary>
	private void Sample(UIMenu menu, UIMenu.AnimationTypes animType, float progress)
	{
		if (IsEntering(animType))
		{
			// Ease out: fast at first, settling into place.
			float t = progress * (2f - progress);
			Apply(menu, animType, t);
		}
		else
		{
			// Ease in: slow at first, leaving fast.
			float t = progress * progress;
			Apply(menu, animType, 1f - t);
		}
	}

	/// <summary>
	/// Puts the menu in the pose for the given visibility: 0 fully out, 1 fully shown.
	/// </summary>
	protected abstract void Apply(UIMenu menu, UIMenu.AnimationTypes animType, float visibility);
}
