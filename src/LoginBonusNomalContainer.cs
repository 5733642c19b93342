using Models;
using UnityEngine.UI;

/// <summary>
/// A part of the normal login bonus window: the dialog holds one for the total logins and one for
/// the consecutive logins (BonusType); it shows that count of this login and the bonus given at it.
/// </summary>
public class LoginBonusNomalContainer : ALoginBonusContainer
{
	public MasterData_LoginBonus.BonusType BonusType = MasterData_LoginBonus.BonusType.TotalLoginCount;
	public Text CountText;
	public Text RewardText;

	public override void Initialize()
	{
		base.Initialize();

		UserLoginInfos login = MonoSingleton<WebModelData>.GetInstance.UserInfos.login;
		int count = BonusType == MasterData_LoginBonus.BonusType.ContinueLoginCount ? login.@continue : login.total;
		MasterData_LoginBonus bonus = MonoSingleton<WebModelData>.GetInstance.MasterData.LoginBonuses.GetBonus(BonusType, count);
		CountText.text = string.Format(Localization.Get("LoginBonus_Count_" + BonusType), count);
		RewardText.text = bonus != null ? bonus.RewardText : string.Empty;
	}
}
