using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lesson's result: the character trained, the experience gained and its level; OK returns
/// to the slots.
/// </summary>
public class MainUI_SubGame_ResultController : AUIMenuEventListener
{
	public Text CharacterName;
	public Text ExpText;
	public Text LevelText;

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		SubGameManager manager = SimpleSingleton<SubGameManager>.GetInstance;
		Models.UserCharacter character = MonoSingleton<WebModelData>.GetInstance.UserInfos.character.Find(x => x.id == manager.LastRewardCharacterID);
		CharacterName.text = character != null && character.Character != null ? character.Character.name : string.Empty;
		ExpText.text = "+" + Mathf.Max(0, manager.LastRewardExp);
		LevelText.text = character != null ? character.level.ToString() : string.Empty;
	}

	public void OnTap_OK()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SubGame_SlotSelection);
	}
}
