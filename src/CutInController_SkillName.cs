/*
 * Tween cut-in that writes the skill timer's skill name into its label and then plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutInController_SkillName : CutInController_Tween
{
    public Text SkillName;

	public Coroutine LaunchAnimation(SkillTimer skillTimer)
	{
        SkillName.text= skillTimer.SkillData.name;			
		return LaunchAnimation();
	}
}
