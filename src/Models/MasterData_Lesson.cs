using System;
using System.Linq;

namespace Models
{
	/// <summary>
	/// A lesson of the lesson master; lesson_type 0 is a free lesson, any other a rare one
	/// </summary>
	[Serializable]
	public class MasterData_Lesson : WebModelBase
	{
		public int lesson_id;
		public int lesson_type;

		/// <summary>
		/// The master character id of the teacher
		/// </summary>
		public int teacher_id;
		public string lesson_name;

		/// <summary>
		/// The lesson's times (lesson time master), in lesson_time_id order
		/// </summary>
		public MasterData_LessonTime[] LessonTimes
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.LessonTimes.GetLessonTimesForLessonID(lesson_id).ToArray(); }
		}
	}
}
