using System;

namespace Models
{
	/// <summary>
	/// A drop picked up in a quest: its drop id (id, sent back at quest/end) and num of the object
	/// (object_type, object_id); a row of the master's "QuestDrops" for its quest (quest_id)
	/// </summary>
	[Serializable]
	public class MasterData_DropObject : WebModelBase, IRewardInfo
	{
		public int id;
		public int quest_id;
		public int object_type;
		public int object_id { get; set; }
		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
