using System;

namespace Models
{
	/// <summary>
	/// What clearing a challenge gives: num of the object (object_type, object_id)
	/// </summary>
	[Serializable]
	public class MasterData_ChallengeReward : WebModelBase, IRewardInfo
	{
		public int challenge_id;
		public int object_type;
		public int object_id { get; set; }
		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
