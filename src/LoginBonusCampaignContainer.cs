using Models;

/// <summary>
/// The campaign bonus window's part, for one campaign bonus of this login at a time: the dialog
/// sets bonusInfo, then Initialize shows what it gives; Refresh puts the part back before the next one.
/// </summary>
public class LoginBonusCampaignContainer : ALoginBonusContainer
{
	public UserEventBonusInfo bonusInfo;
	public UnityEngine.UI.Text RewardText;

	public override void Initialize()
	{
		base.Initialize();
		MasterData_LoginBonus bonus = MonoSingleton<WebModelData>.GetInstance.MasterData.LoginBonuses.GetBonusForBonusID(bonusInfo.id);
		RewardText.text = bonus != null ? bonus.RewardText : string.Empty;
		ActivateContainer(null);
	}

	public void Refresh()
	{
		base.Initialize();
	}
}
