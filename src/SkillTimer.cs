using Models;
using UnityEngine;

/// <summary>
/// One active skill of an entity (EntitySkillController.ActiveSkillList): its master row and what
/// using it costs. The SP cost is the skill's sp times the character's SP usage factor.
/// </summary>
public class SkillTimer
{
	public EntityController Owner { get; private set; }
	public MasterData_ActiveSkill SkillData { get; private set; }

	public int SP
	{
		get { return Mathf.RoundToInt(SkillData.sp * Owner.CharacteristicsController.factor_SPUsage); }
	}

	public bool HasEnoughSP
	{
		get { return Owner.CharacteristicsController.CurrSP >= SP; }
	}

	public void InitSkill(EntityController owner, MasterData_ActiveSkill skillData)
	{
		Owner = owner;
		SkillData = skillData;
	}

	/// <summary>
	/// Called when the skill is used; tells whether its SP is to be paid. A skill used by a chain
	/// change is free when the character lacks the SP (the chain falls back on the first skill).
	/// </summary>
	public bool ExecuteSkill(bool isSkillChain)
	{
		if (isSkillChain && !HasEnoughSP)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Called each frame by the skill controller. The cost is read live from the SP, so nothing is
	/// counted here.
	/// </summary>
	public void Update()
	{
	}
}
