using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The lesson master, master file key "Lessons"
	/// </summary>
	[Serializable]
	public class MasterData_Lessons : AMasterDataTable<MasterData_Lesson>
	{
		public List<MasterData_Lesson> Lessons
		{
			get { return rows; }
		}

		public MasterData_Lesson GetLessonForLessonID(int lessonID)
		{
			return rows.Find(x => x.lesson_id == lessonID);
		}
	}
}
