// Stand-in for the game server: the result codes ("res") of its API replies.
namespace GameServer
{
	public static class ResultCodes
	{
		public const int Success = 0;
		/// <summary>The request needs a session and its SessionID header is missing or unknown.</summary>
		public const int InvalidSession = 1001;
		/// <summary>A parameter the request needs is missing or empty.</summary>
		public const int MissingParameter = 1002;
		/// <summary>user/login: no user with that id and password.</summary>
		public const int WrongCredentials = 1003;
	}
}
