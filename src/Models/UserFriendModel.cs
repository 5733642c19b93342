using System;

namespace Models
{
	/// <summary>
	/// A player in the friend list, and which way the follow goes: follow is this user following
	/// them, follower them following this user
	/// </summary>
	[Serializable]
	public class UserFriendModel : WebModelBase
	{
		/// <summary>
		/// Values match UserInfos.FollowingState: 0 none, 1 follow, 2 follower, 3 both
		/// </summary>
		public enum UserState
		{
			None = 0,
			Follow = 1,
			Follower = 2,
			FollowEachOther = 3,
		}

		public UserProfileModel user = new UserProfileModel();
		public bool follow;
		public bool follower;

		/// <summary>
		/// The user's leader card, as the friend and support lists show it
		/// </summary>
		public UserCard main;

		public UserState GetUserState
		{
			get
			{
				if (follow && follower)
				{
					return UserState.FollowEachOther;
				}
				if (follow)
				{
					return UserState.Follow;
				}
				if (follower)
				{
					return UserState.Follower;
				}
				return UserState.None;
			}
		}

		/// <summary>
		/// A friend row for a player met in a quest, with the follow state UserInfos.FollowingState gives
		/// </summary>
		public static UserFriendModel GenerateFromPlayerInfo(PlayerInfoModel player, int followingState)
		{
			var friend = new UserFriendModel();
			friend.user.view_id = player.view_id;
			friend.user.nickname = player.nickname;
			friend.user.level = player.level;
			friend.user.login_ts = player.login_ts;
			friend.main = player.main;
			friend.follow = (followingState & (int)UserState.Follow) != 0;
			friend.follower = (followingState & (int)UserState.Follower) != 0;
			return friend;
		}

		/// <summary>
		/// This user now follows them: None becomes Follow, Follower becomes FollowEachOther
		/// </summary>
		public void Follow()
		{
			follow = true;
		}

		/// <summary>
		/// This user no longer follows them: Follow becomes None, FollowEachOther becomes Follower
		/// </summary>
		public void UnFollow()
		{
			follow = false;
		}
	}
}
