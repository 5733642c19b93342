using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An area of the area list: its episode number and name; the list scales the centred entry up
/// with ScaleTweener.
/// </summary>
public class UIAreaEntry : UIEntry<Models.MasterData_Area>
{
	public UITweener ScaleTweener;
	public Text EpisodeText;
	public Text AreaName;

	public override void OnInitialize(Models.MasterData_Area model)
	{
		// A reused entry starts from its unscaled state.
		ScaleTweener.ResetToBeginning();
		EpisodeText.text = model.EpisodeNumber > 0 ? "EPISODE " + model.EpisodeNumber : "PROLOGUE";
		AreaName.text = model.name;
	}
}
