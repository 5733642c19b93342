using System;

namespace Models
{
	/// <summary>
	/// A reward of a lesson: num of the object (object_type, object_id)
	/// </summary>
	[Serializable]
	public class MasterData_LessonRewardObject : WebModelBase
	{
		public int object_type;
		public int object_id;
		public int num;
	}
}
