/*
 * On battle scene start, shows a tips dialog and a loading icon until WorldManager reports ready.
 * In debug builds it also adds a debug UI scene. It registers a debug action that flips collider
 * visibility.
 */
using UnityEngine;
using System.Collections;

public class BattleSceneController : ASceneController
{
	protected override void Awake() {
        base.Awake();

		StartCoroutine( Tips_IE() );

        if ( Debug.isDebugBuild ) {
            SceneHelper.AddSceneIfNotLoaded( "BattleUIDebugScene" );
        }
    }

	System.Collections.IEnumerator Tips_IE()
	{
		// The tips dialog opens unconditionally; if the world is already ready, the loop is
		// skipped and it closes in the same frame.
		DialogManager.OpenDialog_Tips();
		while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
		{
			yield return null;
		}
		DialogManager.CloseDialog_Tips();
	}

	void Start()
	{
		StartCoroutine( DisplayLoadingIcon_IE() );
		DebugValuesWatcher.AddAction( ToggleColliderVisual, "Toggle colliders" );
	}

	void ToggleColliderVisual()
	{
		AHitbox.isColliderVisible = !AHitbox.isColliderVisible;
	}

	IEnumerator DisplayLoadingIcon_IE()
	{
		// The loading icon is opened only when the world is not ready yet, so it never appears for
		// an already-loaded world.
		if ( !MonoSingleton<WorldManager>.GetInstance.IsReady )
		{
			DialogManager.OpenDialog_LoadingIcon();

			while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
			{
				yield return null;
			}

			DialogManager.CloseDialog_LoadingIcon();
		}
	}
}
