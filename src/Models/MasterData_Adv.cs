using System;

namespace Models
{
	/// <summary>
	/// A story scene (ADV) of the ADV master; quest_id is the quest whose first win unlocks it, 0
	/// for a scene open from the start
	/// </summary>
	[Serializable]
	public class MasterData_Adv : WebModelBase
	{
		public int adv_id;
		public int quest_id;
		public int chapter_id;
		public int sort;
		public string title;

		public bool IsUnlocked
		{
			get
			{
				if (quest_id <= 0)
				{
					return true;
				}
				UserQuestModel userQuest = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserQuestFromQuestID(quest_id);
				return userQuest != null && userQuest.win_cnt > 0;
			}
		}

		/// <summary>
		/// True until the scene has been read once, kept on the device
		/// </summary>
		public bool IsNew
		{
			get { return !PlayerPrefsHelper.IsADVRead(this); }
		}
	}
}
