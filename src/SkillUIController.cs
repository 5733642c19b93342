using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skill button: shows the skill's name and, tapped, has the character use that skill.
/// </summary>
public class SkillUIController : MonoBehaviour
{
	public Text NameText;

	public EntityController Entity { get; private set; }
	public int SkillIndex { get; private set; }

	public void Initialize(EntityController entityController, int skillIndex)
	{
		Entity = entityController;
		SkillIndex = skillIndex;

		var skill = entityController.SkillController.GetSkillForIndex(skillIndex);
		if (NameText != null && skill != null && skill.SkillData != null)
		{
			NameText.text = skill.SkillData.name;
		}
	}

	public void OnTap_Skill()
	{
		if (Entity != null && Entity.IsValid())
		{
			Entity.Container.Input.Input.DoSkill(SkillIndex, 0, false);
		}
	}
}
