using System;

namespace Models
{
	/// <summary>
	/// What a draw gives besides its objects: num of the object (object_type, object_id), for the
	/// prices naming bonus_id
	/// </summary>
	[Serializable]
	public class MasterData_GachaBonus : WebModelBase
	{
		public int bonus_id;
		public int object_type;
		public int object_id;
		public int num;
	}
}
