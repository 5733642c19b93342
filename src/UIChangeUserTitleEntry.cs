/*
 * Title picker row: an achievement with id 0 stands for no title and shows the localized none
 * label, and SetCurrent toggles the current-title mark.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChangeUserTitleEntry : UIEntry<Models.AchievementModel>{
	[SerializeField] private Text achievement;
	[SerializeField] private GameObject currentMark;

	public override void OnInitialize(Models.AchievementModel model){
        if (model.id == 0) {
			achievement.text = Localization.Get("UserStatus_HeroName_None");
		} else {
			achievement.text = model.achievement;
		}
	}

	public void SetCurrent( bool current ){
		currentMark.SetActiveSafe(current);
	}
}
