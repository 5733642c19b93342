using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// An area of the area master; bg_id names its background (Textures/AreaBG/ag&lt;bg_id&gt;)
	/// </summary>
	[Serializable]
	public class MasterData_Area : WebModelBase
	{
		public int area_id;
		public int bg_id;

		/// <summary>
		/// The kind of area: the main story or a time-limited event (area_type in the master)
		/// </summary>
		public enum AreaTypes
		{
			None = 0,
			Main = 1,
			Event = 2,
		}

		public string name;
		public int area_type = (int)AreaTypes.Main;

		/// <summary>
		/// The quest whose first win unlocks the area, 0 for an area open from the start
		/// </summary>
		public int unlock_quest_id;

		/// <summary>
		/// When the area is open, in server unix seconds; 0 for no limit
		/// </summary>
		public long opened_at;
		public long closed_at;

		public AreaTypes AreaType
		{
			get { return (AreaTypes)area_type; }
		}

		/// <summary>
		/// The episode number shown for the area, set by the area list (area 1 is 0)
		/// </summary>
		public int EpisodeNumber { get; set; }

		public bool IsUnlocked
		{
			get { return MasterData_Quest.IsQuestCleared(unlock_quest_id); }
		}

		public bool IsOpen
		{
			get { return MasterData_Quest.IsInPeriod(opened_at, closed_at); }
		}

		/// <summary>
		/// The chapters of this area, in chapter_id order
		/// </summary>
		public List<MasterData_Chapter> Chapters
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Chapters.GetChaptersForAreaID(area_id); }
		}
	}
}
