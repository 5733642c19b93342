/*
 * Holds references that other main scene code reaches through the singleton, plus a counter that
 * keeps the story button shown while any caller still wants it visible.
 */
using UnityEngine;

public class MainSceneAccessoryController : SimpleSingleton<MainSceneAccessoryController>
{
	public MainSceneModelLoader ModelLoader;
	public UIBackButtonController BackButtonController;

    public bool eventSceneCheck;
    
	#region Story Button

	private int storyVisibilityLock = 0;

	public UIStoryButtonController StoryButtonController;

	public void SetStoryButtonVisible(bool visible)
	{
		storyVisibilityLock += visible ? 1 : -1;
		// Clamping at zero stops extra hide calls from leaving the count negative: starting at 0,
		// hide, hide, show leaves 1, so the button shows.
		storyVisibilityLock = Mathf.Max(storyVisibilityLock, 0);

		if (storyVisibilityLock > 0)
		{
			StoryButtonController.SetVisible(true);
		}
		else
		{
			StoryButtonController.SetVisible(false);
		}
	}
	#endregion
}
