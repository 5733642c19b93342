using System;

namespace Models
{
	/// <summary>
	/// One lesson slot: the lesson it runs, the student character, the chosen lesson time and, once
	/// started, when the lesson ends
	/// </summary>
	[Serializable]
	public class UserLesson : WebModelBase
	{
		public int id;
		public int lesson_id;

		/// <summary>
		/// The UserCharacter.id of the student, -1 while none is chosen
		/// </summary>
		public int user_character_id = -1;

		/// <summary>
		/// The chosen lesson time, -1 while none is chosen
		/// </summary>
		public int lesson_time_id = -1;

		/// <summary>
		/// Unix time (server clock, seconds) the started lesson ends at, -1 while not started
		/// </summary>
		public long end_time = -1;

		private MasterData_Lesson masterLesson;

		/// <summary>
		/// The lesson set by the lesson menu, else the master row of lesson_id
		/// </summary>
		public MasterData_Lesson MasterLesson
		{
			get
			{
				if (masterLesson != null)
				{
					return masterLesson;
				}
				return MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.GetLessonForLessonID(lesson_id);
			}
			set
			{
				masterLesson = value;
			}
		}

		/// <summary>
		/// A started lesson whose end time has passed on the server clock
		/// </summary>
		/// <summary>
		/// Seconds until end_time at the server's time, 0 once over or before the start
		/// </summary>
		public long RemainingTime
		{
			get { return end_time > 0 ? Math.Max(0, end_time - ApiManager.GetCurrentServerTimeStamp()) : 0; }
		}

		/// <summary>
		/// True from the start until end_time
		/// </summary>
		public bool IsDuringLesson()
		{
			return end_time > 0 && ApiManager.GetCurrentServerTimeStamp() < end_time;
		}

		public bool IsFinishLesson()
		{
			return end_time > 0 && ApiManager.GetCurrentServerTimeStamp() >= end_time;
		}
	}
}
