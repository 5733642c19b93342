/*
 * Singleton registry that maps each BattleCutIns value to a cut-in controller assigned in the
 * scene, and starts one by type. Skill and skill-name cut-ins also have typed entry points that
 * fill in an entity or a skill timer first.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleCutInManager : SimpleSingleton<BattleCutInManager>
{
	public ACutInController IntroCutIn;
	public ACutInController WinCutIn;
	public ACutInController LoseCutIn;
	public ACutInController BossCutIn;
	public ACutInController VictoryCutIn;
	public ACutInController CameraFX_SpeedLines00;
	public ACutInController CameraFX_SpeedLines01;
	public ACutInController CameraFX_SpeedLines02;
	public ACutInController FX_Smaash;
	public CutInController_Skill CutIn_Skill;
	public CutInController_SkillName CutIn_SkillName;
	/// <summary>
	/// Keyed by the enum's int value and filled once in Awake; unassigned controller fields are
	/// stored as null entries.
	/// </summary>
	Dictionary<int, ACutInController> CutInForTypes = new Dictionary<int, ACutInController>();

	protected override void Awake() {
		base.Awake();
		// Dictionary.Add throws on a duplicate key, so each enum value may be registered only
		// once.
		CutInForTypes.Add( (int)BattleCutIns.Intro, IntroCutIn );
		CutInForTypes.Add( (int)BattleCutIns.Win, WinCutIn );
		CutInForTypes.Add( (int)BattleCutIns.Lose, LoseCutIn );
		CutInForTypes.Add( (int)BattleCutIns.Boss, BossCutIn );
		CutInForTypes.Add( (int)BattleCutIns.Victory, VictoryCutIn );
		CutInForTypes.Add( (int)BattleCutIns.CameraFX_Speedlines_00, CameraFX_SpeedLines00 );
		CutInForTypes.Add( (int)BattleCutIns.CameraFX_Speedlines_01, CameraFX_SpeedLines01 );
		CutInForTypes.Add( (int)BattleCutIns.CameraFX_Speedlines_02, CameraFX_SpeedLines02 );
		CutInForTypes.Add( (int)BattleCutIns.FX_Smaash, FX_Smaash );
		CutInForTypes.Add( (int)BattleCutIns.Skill, CutIn_Skill );
		CutInForTypes.Add( (int)BattleCutIns.SkillName, CutIn_SkillName );
	}

	/// <summary>
	/// Values are spaced into ranges (1-5, 100s, 200, 300s), so the numbers are not contiguous
	/// indices.
	/// </summary>
	public enum BattleCutIns
	{
		None = 0,
		Intro = 1,
		Lose = 2,
		Win = 3,
		Boss = 4,
		Victory = 5,

		CameraFX_Speedlines_00 = 100,
		CameraFX_Speedlines_01 = 101,
		CameraFX_Speedlines_02 = 102,

		FX_Smaash = 200,

		Skill = 300,
		SkillName = 301,
	}

	/// <summary>
	/// None returns null without logging. A missing or null entry logs an error and returns null.
	/// Otherwise the controller's coroutine is returned, which is itself null when that cut-in is
	/// already playing.
	/// </summary>
	public Coroutine PlayCutIn(BattleCutIns cutInType)
	{
		if (cutInType == BattleCutIns.None)
		{
			return null;
		}
		ACutInController controller = null;
		bool foundIt = CutInForTypes.TryGetValue((int)cutInType, out controller);
		if (foundIt && controller != null)
		{
			return controller.LaunchAnimation();
		}
		else
		{
			Debug.LogError("No cut in for type " + cutInType);
		}
		return null;
	}

	public Coroutine PlaySkillCutIn( EntityController entity )
	{
		// CutIn_Skill is used directly rather than through the dictionary, so this assumes the
		// field is assigned.
		return CutIn_Skill.LaunchAnimation( entity );
	}

	public Coroutine PlaySkillNameCutIn( SkillTimer skillTimer )
	{
		return CutIn_SkillName.LaunchAnimation(skillTimer);
	}
}
