using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A chapter of the chapter master; banner_id names its header banner, 0 for none
	/// </summary>
	[Serializable]
	public class MasterData_Chapter : WebModelBase
	{
		public int chapter_id;
		public int banner_id;
		public int area_id;
		public string chapter_name;
		public string description;

		/// <summary>
		/// A new list of the chapter's quests of that difficulty
		/// </summary>
		public List<MasterData_Quest> QuestsForDifficulty(MasterData_Quest.Difficulties difficulty)
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.Quests.FindAll(x => x.chapter_id == chapter_id && x.Difficulty == difficulty);
		}

		/// <summary>
		/// Normal is always open; a harder difficulty opens once every quest of the one below is
		/// cleared (and the chapter has some)
		/// </summary>
		public bool IsDifficultyUnlocked(MasterData_Quest.Difficulties difficulty)
		{
			if (difficulty <= MasterData_Quest.Difficulties.Normal)
			{
				return true;
			}
			List<MasterData_Quest> below = QuestsForDifficulty(difficulty - 1);
			return below.Count > 0 && below.TrueForAll(x => x.IsCleared);
		}

		/// <summary>
		/// The story scenes of this chapter
		/// </summary>
		public List<MasterData_Adv> Advs
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Advs.Advs.FindAll(x => x.chapter_id == chapter_id); }
		}

		/// <summary>
		/// True while an unlocked, open quest of the chapter has never been played
		/// </summary>
		public bool IsNew()
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.Quests.Exists(x => x.chapter_id == chapter_id && x.IsUnlocked && x.IsOpen && x.IsNew);
		}

		/// <summary>
		/// Asset path of the banner, in the "Textures/ChapterBanners" bundle
		/// </summary>
		public string Banner
		{
			get { return string.Format("Textures/ChapterBanners/cb{0}", banner_id); }
		}
	}
}
