/*
 * Loads the menus listed in the public Menus array one after another when the component starts,
 * holding a WorldManager loading lock and the loading icon until the last load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMenuPreloader : MonoBehaviour
{
	public UIMenuDefinitions.Menu[] Menus;

	private void Start()
	{
		StartCoroutine(preloadMenus());
	}

	private IEnumerator preloadMenus()
	{
		WorldManager.GetInstance.AddLoadingLock(this);
		DialogManager.OpenDialog_LoadingIcon();

		for (int i = 0; i < Menus.Length; i++)
		{
			yield return UIMenuManager.GetInstance.LoadUIMenu(Menus[i]);
		}

		DialogManager.CloseDialog_LoadingIcon();
		WorldManager.GetInstance.ReleaseLoadingLock(this);
	}
}
