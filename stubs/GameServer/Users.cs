// Stand-in for the game server: the users of one server, their credentials, sessions and state in memory.
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>One user: credentials, the session of the last login, and the state sent at login.</summary>
	class User
	{
		public string AuthId;
		public string Password;
		public string Uuid;
		public string AdId;
		public string Session;
		/// <summary>The days (server day) the user logged in on, and the last of them.</summary>
		public int LoginDays;
		public string LastLoginDay;
		/// <summary>The days in a row the user logged in on, up to the last.</summary>
		public int ContinueDays;
		/// <summary>The login reply's keys (except session): nickname, level, item, card, deck...</summary>
		public JsonObject State = new JsonObject();
		/// <summary>Unix time of the last login (a friend row's login_ts).</summary>
		public long LoginTs;
		/// <summary>The users this one follows, in order.</summary>
		public readonly List<User> Follows = new List<User>();
		/// <summary>Draws made in all gachas (the draw challenges' count).</summary>
		public int GachaDraws;
		/// <summary>Purchases made of each limited shop, by shop_id.</summary>
		public readonly Dictionary<long, int> ShopPurchases = new Dictionary<long, int>();
		/// <summary>The store transactions already paid out (shop/purchase).</summary>
		public readonly HashSet<string> Transactions = new HashSet<string>();
		/// <summary>The quest runs started (quest/start) and not ended yet: quest_uuid -> quest_id.</summary>
		public readonly Dictionary<string, long> RunningQuests = new Dictionary<string, long>();

		public JsonArray Rows(string key)
		{
			return Json.ArrayOf(State, key);
		}
	}

	class Users
	{
		readonly Dictionary<string, User> byAuthId = new Dictionary<string, User>();
		readonly Dictionary<string, User> bySession = new Dictionary<string, User>();
		readonly HashSet<string> viewIds = new HashSet<string>();
		readonly List<User> seeded = new List<User>();
		int lastRowId;

		public static string Token(int length)
		{
			return RandomNumberGenerator.GetHexString(length, true);
		}

		/// <summary>A new 9-digit view id, unique on this server.</summary>
		public string NewViewId()
		{
			string viewId;
			do
			{
				viewId = RandomNumberGenerator.GetInt32(100000000, 1000000000).ToString();
			}
			while (!viewIds.Add(viewId));
			return viewId;
		}

		/// <summary>Claims a given view id (a seeded player's); false if it is taken.</summary>
		public bool ClaimViewId(string viewId)
		{
			return viewIds.Add(viewId);
		}

		/// <summary>A new id for an owned row (card, gadget, character...), unique on this server.</summary>
		public int NewRowId()
		{
			return ++lastRowId;
		}

		/// <summary>Registers a user under a new random auth id and password.</summary>
		public void Add(User user)
		{
			do
			{
				user.AuthId = Token(16);
			}
			while (byAuthId.ContainsKey(user.AuthId));
			user.Password = Token(32);
			byAuthId[user.AuthId] = user;
		}

		/// <summary>The user with those credentials, given a new session (the old one ends); null if none.</summary>
		public User Login(string authId, string password)
		{
			User user;
			if (authId == null || !byAuthId.TryGetValue(authId, out user) || user.Password != password)
			{
				return null;
			}
			if (user.Session != null)
			{
				bySession.Remove(user.Session);
			}
			user.Session = Token(32);
			bySession[user.Session] = user;
			return user;
		}

		/// <summary>
		/// A seeded player (the master file's "players"): made at server start, but joins the users
		/// (All, the support lists) only once looked up by view id (friend/find), so that a fresh
		/// server's lists stay as a client's own accounts make them.
		/// </summary>
		public void AddSeeded(User user)
		{
			seeded.Add(user);
		}

		public IEnumerable<User> All
		{
			get { return byAuthId.Values; }
		}

		public User FindByViewId(string viewId)
		{
			foreach (User user in byAuthId.Values)
			{
				if (viewId != null && Json.GetString(user.State, "view_id") == viewId)
				{
					return user;
				}
			}
			foreach (User user in seeded)
			{
				if (viewId != null && Json.GetString(user.State, "view_id") == viewId)
				{
					seeded.Remove(user);
					Add(user);
					return user;
				}
			}
			return null;
		}

		public User FindBySession(string session)
		{
			User user;
			return session != null && bySession.TryGetValue(session, out user) ? user : null;
		}
	}
}
