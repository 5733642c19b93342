using System;

namespace Models
{
	/// <summary>
	/// A time a lesson can be taken for (lesson time master): lesson_time minutes, and the
	/// character experience it gives once over (exp)
	/// </summary>
	[Serializable]
	public class MasterData_LessonTime : WebModelBase
	{
		public int lesson_time_id;
		public int lesson_id;
		public int lesson_time;
		public int exp;
	}
}
