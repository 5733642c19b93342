using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The chapter master, master file key "Chapters"
	/// </summary>
	[Serializable]
	public class MasterData_Chapters : AMasterDataTable<MasterData_Chapter>
	{
		public List<MasterData_Chapter> Chapters
		{
			get { return rows; }
		}

		public MasterData_Chapter GetChapterForID(int chapterID)
		{
			return rows.Find(x => x.chapter_id == chapterID);
		}

		/// <summary>
		/// A new list of the area's chapters, in chapter_id order
		/// </summary>
		public List<MasterData_Chapter> GetChaptersForAreaID(int areaID)
		{
			List<MasterData_Chapter> list = rows.FindAll(x => x.area_id == areaID);
			list.Sort((a, b) => a.chapter_id.CompareTo(b.chapter_id));
			return list;
		}
	}
}
