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
	/// Hero point rate by the quest party's total rarity: the rate of the first key not below the
	/// total (keys ascending).
	/// </summary>
	public static readonly Dictionary<int, float> RarityRate = new Dictionary<int, float>()
	{
		{ 6, 2f },
		{ 9, 1.5f },
		{ 12, 1.2f },
		{ 999, 1f },
	};

	/// <summary>
	/// Hero point rate by the number of players who ended the quest together (2 to 4).
	/// </summary>
	public static readonly Dictionary<int, float> MultiRate = new Dictionary<int, float>()
	{
		{ 2, 1.2f },
		{ 3, 1.5f },
		{ 4, 2f },
	};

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
