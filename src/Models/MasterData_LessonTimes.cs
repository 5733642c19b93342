using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The lesson time master, master file key "LessonTimes"
	/// </summary>
	[Serializable]
	public class MasterData_LessonTimes : AMasterDataTable<MasterData_LessonTime>
	{
		public List<MasterData_LessonTime> LessonTimes
		{
			get { return rows; }
		}

		/// <summary>
		/// The row of that lesson time, whose lesson_id names its lesson; null when missing
		/// </summary>
		public MasterData_LessonTime GetLessonIDForLessonTimeID(int lessonTimeID)
		{
			return GetLessonTimeForLessonTimeID(lessonTimeID);
		}

		public MasterData_LessonTime GetLessonTimeForLessonTimeID(int lessonTimeID)
		{
			return rows.Find(x => x.lesson_time_id == lessonTimeID);
		}

		/// <summary>
		/// A new list of the lesson's times, in lesson_time_id order
		/// </summary>
		public List<MasterData_LessonTime> GetLessonTimesForLessonID(int lessonID)
		{
			List<MasterData_LessonTime> list = rows.FindAll(x => x.lesson_id == lessonID);
			list.Sort((a, b) => a.lesson_time_id.CompareTo(b.lesson_time_id));
			return list;
		}
	}
}
