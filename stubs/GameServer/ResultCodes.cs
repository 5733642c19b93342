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
		/// <summary>The request names an object (user card, gadget, shop...) the user or the master does not have.</summary>
		public const int UnknownObject = 1004;
		/// <summary>object/sale: an object to sell is in a deck.</summary>
		public const int ObjectInDeck = 1005;
		/// <summary>The user holds too little of what the request costs.</summary>
		public const int NotEnoughItems = 1006;
		/// <summary>The request would take a count past its limit (an item's max_count, SellMaxCount...).</summary>
		public const int OverMaxLimit = 1007;
		/// <summary>gacha/draw: the card or gadget box drawn into already holds more than its size.</summary>
		public const int BoxFull = 1101;
		/// <summary>shop/buy of stamina: stamina is already full.</summary>
		public const int StaminaFull = 1102;
		/// <summary>friend/*: no other user has that view id.</summary>
		public const int UserNotFound = 1103;
		/// <summary>friend/follow: the follows already reach the level's max_friend_num.</summary>
		public const int FollowLimit = 1104;
		/// <summary>card/combine, gadget/combine: the base can gain nothing (max level, and max luck for a card) or is among the materials; card/evolution, gadget/evolution: the base is below its max level or among the materials.</summary>
		public const int CombineNotAllowed = 1201;
	}
}
