using System;

namespace Models
{
	/// <summary>
	/// A player taking part in a quest, as the quest needs them: who (view_id, nickname) and the
	/// leader card they bring
	/// </summary>
	[Serializable]
	public class PlayerInfoModel : WebModelBase
	{
		public string view_id;
		public string nickname;
		public UserCard main;

		/// <summary>
		/// A support player from the support list's row
		/// </summary>
		public static PlayerInfoModel GenerateFromFriendModel(UserFriendModel friend)
		{
			var player = new PlayerInfoModel();
			player.view_id = friend.user.view_id;
			player.nickname = friend.user.nickname;
			player.main = friend.main;
			return player;
		}
	}
}
