using System;

namespace Models
{
	/// <summary>
	/// One choice for a word of the title: an achievement or a conjunction, by id; id 0 is no word
	/// </summary>
	[Serializable]
	public class AchievementModel : WebModelBase
	{
		public enum AchievementType
		{
			Achievement,
			Conjunction,
		}

		public int id;
		public AchievementType type;

		/// <summary>
		/// The word's text from the master; empty for id 0 or an unknown id
		/// </summary>
		public string achievement
		{
			get
			{
				MasterDataContainer master = MonoSingleton<WebModelData>.GetInstance.MasterData;
				if (type == AchievementType.Conjunction)
				{
					MasterData_Achievement_Conjunction conjunction = master.Achievement_Conjunctions.GetConjunctionFromID(id);
					return conjunction != null ? conjunction.conjunction : string.Empty;
				}
				MasterData_Achievement word = master.Achievements.GetAchievementFromID(id);
				return word != null ? word.achievement : string.Empty;
			}
		}

		public void Reset(int id, AchievementType type)
		{
			this.id = id;
			this.type = type;
		}
	}
}
