/*
 * Shows a sub-mission's name, or switches to an empty-slot container when the model is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestSubMissionEntry : UIEntry<Models.MasterData_Quest_SubMission>
{
	public Text Text;
	public GameObject DataContainer;
	public GameObject EmptyContainer;

	public override void OnInitialize( Models.MasterData_Quest_SubMission model )
	{
		if( model != null )
		{
			this.Text.text = model.name;
			this.gameObject.SetActive( true );
			this.DataContainer.SetActive( true );
			this.EmptyContainer.gameObject.SetActive( false );
		}
		else
		{
			this.Clear();
		}
	}

	/// <summary>
	/// Only swaps the two containers. The text and the entry's own active state stay as they were.
	/// </summary>
	public void Clear()
	{
		this.DataContainer.SetActive( false );
		this.EmptyContainer.gameObject.SetActive( true );
	}
}
