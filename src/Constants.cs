using System.Collections.Generic;

/// <summary>
/// Values shared by the scenes and the UI.
/// </summary>
public static class Constants
{
	/// <summary>
	/// Scenes shown without the device status bar.
	/// </summary>
	public static readonly List<string> NoStatusBarScenes = new List<string>()
	{
		"BattleScene",
	};

	/// <summary>
	/// UI sounds; each value is the number of its file, Sounds/SE/COMMON/se&lt;N&gt;. None plays nothing.
	/// </summary>
	public enum UISEType
	{
		None = 0,
		Validate,
		Invalidate,
		Warning,
		GetItem,
		Change,
		Sell,
		LevelUp,
		Meter,
	}

	/// <summary>
	/// Battle sounds; each value is the number of its file, Sounds/SE/BATTLE/se&lt;N&gt;. None plays nothing.
	/// </summary>
	public enum BattleSE
	{
		None = 0,
		Skill,
		FlyExplosion,
		CharacterSwitch,
		Heal,
	}

	/// <summary>
	/// Jingles; each value is the number of its file, Sounds/SE/JINGLE/jin_&lt;N&gt;.
	/// </summary>
	public enum JingleType
	{
		Win = 1,
		Lose,
		RankUp,
	}

	/// <summary>
	/// Kinds of character, by the thousands of their voice id (1000s students, 3000s teachers);
	/// the others count as enemies.
	/// </summary>
	public enum CharaType
	{
		Students,
		Teacher,
		Enemy,
	}
}
