using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of an additive menu scene ("MainUI_*Scene"): lists the menus that UIMenuManager registers
/// when the scene is loaded.
/// </summary>
public class UIScene : MonoBehaviour
{
	/// <summary>
	/// The scene's menus, registered by their MenuType in this order. Left empty, it is filled
	/// with every UIMenu of the scene (under any root object) when the scene is initialized.
	/// </summary>
	public List<UIMenu> MenuList = new List<UIMenu>();

	/// <summary>The scene this root was loaded with.</summary>
	public Scene Scene { get; private set; }

	public void Init(Scene scene)
	{
		Scene = scene;

		if (MenuList == null) MenuList = new List<UIMenu>();
		MenuList.RemoveAll(x => x == null);
		if (MenuList.Count == 0)
		{
			if (scene.IsValid())
			{
				foreach (var root in scene.GetRootGameObjects())
				{
					MenuList.AddRange(root.GetComponentsInChildren<UIMenu>(true));
				}
			}
			else
			{
				MenuList.AddRange(GetComponentsInChildren<UIMenu>(true));
			}
		}
	}
}
