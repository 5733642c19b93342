using UnityEngine.UI;

/// <summary>
/// The comeback bonus window's part: the comeback rank that this login granted, and its bonus.
/// </summary>
public class LoginBonusComebackContainer : ALoginBonusContainer
{
	public Text RankText;
	public Text RewardText;

	public override void Initialize()
	{
		base.Initialize();

		int rank = MonoSingleton<WebModelData>.GetInstance.UserInfos.login.comeback_rank;
		if (RankText != null)
		{
			RankText.text = rank.ToString();
		}
		Models.MasterData_LoginBonus bonus = MonoSingleton<WebModelData>.GetInstance.MasterData.LoginBonuses.GetBonus(Models.MasterData_LoginBonus.BonusType.ComebackLoginCount, rank);
		RewardText.text = bonus != null ? bonus.RewardText : string.Empty;
	}
}
