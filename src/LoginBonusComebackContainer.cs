using UnityEngine.UI;

/// <summary>
/// The comeback bonus window's part: the comeback rank that this login granted.
/// </summary>
public class LoginBonusComebackContainer : ALoginBonusContainer
{
	public Text RankText;

	public override void Initialize()
	{
		base.Initialize();

		if (RankText != null)
		{
			RankText.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.login.comeback_rank.ToString();
		}
	}
}
