using System;

namespace Models
{
	/// <summary>
	/// A present waiting in the present box: num of the object (object_type, object_id), with its
	/// title and message, sent at create_at (unix seconds)
	/// </summary>
	[Serializable]
	public class UserPresentModel : WebModelBase, IRewardInfo
	{
		public int id;
		public string title;
		public string message;
		public long create_at;
		public int object_type;
		public int object_id { get; set; }
		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
