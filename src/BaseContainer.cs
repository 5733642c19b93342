/*
 * During Awake, asks SceneHelper to add BaseDialogScene if not loaded.
 */
using UnityEngine;

public class BaseContainer : MonoSingleton<BaseContainer> 
{
	protected override void Awake()
	{
		base.Awake();

		SceneHelper.AddSceneIfNotLoaded("BaseDialogScene");
	}
}
