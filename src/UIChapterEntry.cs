/*
 * Chapter banner button that resets its scale tween to the start, shows the new icon when the
 * chapter reports itself new, and loads the banner image, name and description.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// EventTopで使用するボタン
/// </summary>
public class UIChapterEntry : UIEntry<Models.MasterData_Chapter>
{
	public UITweener ScaleTweener;
	public GameObject NewIconObject;
	public RawImage ChapterImage;
	public Text ChapterName;
	public Text ChapterDescription;

	public override void OnInitialize( Models.MasterData_Chapter model )
	{
		ScaleTweener.ResetToBeginning();

		NewIconObject.SetActive( model.IsNew() );
		AssetLoader.LoadToRawImage( ChapterImage, model.Banner );
		ChapterName.text = model.chapter_name;
		ChapterDescription.text = model.description;
	}
}
