using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The room code input: the code a friend's room shows, joined on OK.
/// </summary>
public class MainUI_Multi_RoomCodeInputController : AUIMenuEventListener
{
	public InputField RoomCodeInput;

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		RoomCodeInput.text = string.Empty;
	}

	public void OnTap_OK()
	{
		string code = RoomCodeInput.text.Trim();
		if (!string.IsNullOrEmpty(code))
		{
			MainUI_MatchmakingController.ReplaceMenu(code);
		}
	}

	public void OnTap_Cancel()
	{
		MonoSingleton<UIMenuManager>.GetInstance.Back();
	}
}
