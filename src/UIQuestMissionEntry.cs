/*
 * Shows a quest mission's name in one text field and hides the whole entry when the model is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestMissionEntry : UIEntry<Models.MasterData_Quest_Mission>
{
	public Text Text;

	public override void OnInitialize( Models.MasterData_Quest_Mission model )
	{
		if( model != null )
		{
			this.Text.text = model.name;
			this.gameObject.SetActive( true );
		}
		else
		{
			this.gameObject.SetActive( false );
		}
	}
}
