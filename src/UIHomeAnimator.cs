/// <summary>
/// Ties the home menu's lifecycle to the scene, with each override calling the base first.
/// Activation shows the home background, loads the 3D models and refreshes the icons and banners.
/// Losing and regaining focus hides and reshows the models, and preparing to deactivate hides the
/// background.
/// </summary>
public class UIHomeAnimator : UIMenuAnimator
{
	public MainUI_HomeInfomationIcon _home_icon;
	public MainUI_HomeBannerController BannerController;

	public override void OnActivate()
	{
		base.OnActivate();
		SimpleSingleton<MainSceneBGController>.GetInstance.SetHomeBGVisible(true);
		Home3DController.Instance.LoadModels();
		_home_icon.RefreshIcon();
		BannerController.RefreshHomeBanners();
	}

	public override void OnPrepareDeactivate()
	{
		base.OnPrepareDeactivate();
		SimpleSingleton<MainSceneBGController>.GetInstance.SetHomeBGVisible(false);
		Home3DController.Instance.OnPrepareDeactivate();
	}

	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		Home3DController.Instance.SetActiveModels( false );
	}

	public override void OnGainFocus()
	{	
		base.OnGainFocus();
		BannerController.RefreshHomeBanners();
		Home3DController.Instance.SetActiveModels( true );
	}
}
