using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A story scene of the ADV list: its title, and a New icon until it has been read.
/// </summary>
public class UIADVEntry : UIEntry<Models.MasterData_Adv>
{
	public Text Title;
	public GameObject NewIcon;

	public override void OnInitialize(Models.MasterData_Adv model)
	{
		Title.text = model.title;
		NewIcon.SetActive(model.IsNew);
	}
}
