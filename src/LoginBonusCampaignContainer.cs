using Models;

/// <summary>
/// The campaign bonus window's part, for one campaign bonus of this login at a time: the dialog
/// sets bonusInfo, then Initialize shows it; Refresh puts the part back before the next one.
/// </summary>
public class LoginBonusCampaignContainer : ALoginBonusContainer
{
	public UserEventBonusInfo bonusInfo;

	public override void Initialize()
	{
		base.Initialize();
		ActivateContainer(null);
	}

	public void Refresh()
	{
		base.Initialize();
	}
}
