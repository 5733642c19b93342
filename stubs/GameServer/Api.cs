// Stand-in for the game server: the API paths (POST /api/<path>) and the data keys each reply computes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		delegate int Handler(User user, JsonObject body, JsonObject reply);

		class Route
		{
			public bool NeedsSession;
			public Handler Handler;
		}

		/// <summary>The keys of the login reply, in order.</summary>
		static readonly string[] LoginKeys =
		{
			"session", "nickname", "view_id", "auth_key", "support_code", "tutorial", "google_account", "role",
			"level", "exp", "stamina", "stamina_ts", "item", "login", "quest", "character", "card", "gadget",
			"deck", "stone", "lesson", "ticket", "friend", "shop", "challenge_list", "support", "achievement",
			"title", "present"
		};

		/// <summary>The challenge type (MasterData_Challenge.type_id) counting the days logged in on.</summary>
		const int LoginDaysChallenge = 1;
		/// <summary>The server's day starts at midnight UTC+9, like the client's server clock.</summary>
		static readonly TimeSpan ServerDayOffset = TimeSpan.FromHours(9);

		readonly MasterData master;
		readonly Users users = new Users();
		readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();

		public Api(MasterData master)
		{
			this.master = master;
			Add("user/create", false, UserCreate);
			Add("user/login", false, UserLogin);
			Add("card/list", true, CardList);
			Add("challenge/info", true, ChallengeInfo);
			Add("object/sale", true, ObjectSale);
			Add("shop/buy", true, ShopBuyAny);
			AddMenuRoutes();
			AddCombineRoutes();
			AddQuestRoutes();
			AddQuestEndRoute();
			AddBattleRoutes();
			AddDebugRoutes();
			SeedPlayers();
		}

		/// <summary>
		/// The other players of the master file's "players" list ({name, view_id}), made at start
		/// as user/create makes a new user, under the view id given, so that friend/find finds them
		/// (they join the other users' lists when first found: see Users.AddSeeded), last logged in
		/// as the server starts.
		/// </summary>
		void SeedPlayers()
		{
			foreach (JsonNode row in master.Table("players"))
			{
				var player = new User { Uuid = Guid.NewGuid().ToString(), LoginTs = Json.Now() };
				player.State = NewUser.Make(master, users, Json.GetString(row as JsonObject, "name"));
				string viewId = Json.GetString(row as JsonObject, "view_id");
				if (viewId != null && users.ClaimViewId(viewId))
				{
					player.State["view_id"] = viewId;
				}
				users.AddSeeded(player);
			}
		}

		void Add(string path, bool needsSession, Handler handler)
		{
			routes[path] = new Route { NeedsSession = needsSession, Handler = handler };
		}

		public bool Has(string path)
		{
			return routes.ContainsKey(path);
		}

		/// <summary>Runs the path's work; fills reply with its data keys and returns the res code.</summary>
		public int Handle(string path, JsonObject body, string session, JsonObject reply)
		{
			Route route = routes[path];
			User user = users.FindBySession(session);
			if (route.NeedsSession && user == null)
			{
				return ResultCodes.InvalidSession;
			}
			return route.Handler(user, body, reply);
		}

		/// <summary>{name, uuid, ad_id} -> {id, pass, view_id}: a user made from the new-user template.</summary>
		int UserCreate(User current, JsonObject body, JsonObject reply)
		{
			string uuid = Json.GetString(body, "uuid");
			if (string.IsNullOrEmpty(uuid))
			{
				return ResultCodes.MissingParameter;
			}
			var user = new User
			{
				Uuid = uuid,
				AdId = Json.GetString(body, "ad_id")
			};
			user.State = NewUser.Make(master, users, Json.GetString(body, "name"));
			users.Add(user);
			reply["id"] = user.AuthId;
			reply["pass"] = user.Password;
			reply["view_id"] = user.State["view_id"].DeepClone();
			return ResultCodes.Success;
		}

		/// <summary>{id, pass, ad_id} -> a new session and the whole user state.</summary>
		int UserLogin(User current, JsonObject body, JsonObject reply)
		{
			User user = users.Login(Json.GetString(body, "id"), Json.GetString(body, "pass"));
			if (user == null)
			{
				return ResultCodes.WrongCredentials;
			}
			string adId = Json.GetString(body, "ad_id");
			if (adId != null)
			{
				user.AdId = adId;
			}
			user.State["login"] = LoginBonus(user);
			user.LoginTs = Json.Now();
			user.State["friend"] = FriendRows(user);
			CountChallengesInReply(user, LoginDaysChallenge, user.LoginDays, new JsonObject());
			foreach (string key in LoginKeys)
			{
				reply[key] = key == "session" ? user.Session : Json.Clone(user.State[key]);
			}
			return ResultCodes.Success;
		}

		/// <summary>
		/// The "login" block (Models.UserLoginInfos). The first login of a server day counts a day
		/// (total, and continue: the days in a row) and grants the "LoginBonuses" rows it reaches
		/// ({bonus_id, event_id, bonus_type, count, rank, item_id, num}: bonus_type 1 at that total,
		/// 2 at that continue count, 3 the comeback of the highest count not above the days away,
		/// its rank the comeback_rank); their items are added to the user's. A row of an event
		/// (event_id above 0) is a campaign bonus, listed in event_bonus (null when none).
		/// </summary>
		JsonObject LoginBonus(User user)
		{
			DateTime today = DateTimeOffset.UtcNow.ToOffset(ServerDayOffset).Date;
			bool firstToday = user.LastLoginDay != today.ToString("yyyy-MM-dd");
			int away = 0;
			var granted = new List<JsonObject>();
			JsonObject comeback = null;
			if (firstToday)
			{
				away = user.LastLoginDay == null ? 0 : (int)(today - DateTime.Parse(user.LastLoginDay)).TotalDays;
				user.ContinueDays = away == 1 ? user.ContinueDays + 1 : 1;
				user.LastLoginDay = today.ToString("yyyy-MM-dd");
				user.LoginDays++;
				foreach (JsonObject row in master.Table("LoginBonuses").Select(node => node.AsObject()))
				{
					int type = Json.GetInt(row, "bonus_type"), count = Json.GetInt(row, "count");
					if ((type == 1 && count == user.LoginDays) || (type == 2 && count == user.ContinueDays))
					{
						granted.Add(row);
					}
					else if (type == 3 && count <= away && (comeback == null || count > Json.GetInt(comeback, "count")))
					{
						comeback = row;
					}
				}
				if (comeback != null)
				{
					granted.Add(comeback);
				}
				foreach (JsonObject row in granted)
				{
					SetItem(user, Json.GetInt(row, "item_id"), ItemCount(user, Json.GetInt(row, "item_id")) + Json.GetLong(row, "num"));
				}
			}
			var events = new JsonArray();
			foreach (JsonObject row in granted.Where(row => Json.GetInt(row, "event_id") > 0))
			{
				events.Add(new JsonObject { ["id"] = Json.GetInt(row, "bonus_id") });
			}
			return new JsonObject
			{
				["bonus_flg"] = firstToday ? 1 : 0,
				["total"] = user.LoginDays,
				["continue"] = user.ContinueDays,
				["comeback_rank"] = comeback == null ? 0 : Json.GetInt(comeback, "rank"),
				["event_bonus"] = events.Count > 0 ? events : null
			};
		}

		/// <summary>
		/// Moves the challenges of that type forward to count: reached ones go to challenge_list.cleared,
		/// the others are in doing with that count (Models.UserChallengeContainer).
		/// </summary>
		void CountChallenges(User user, int typeId, int count)
		{
			JsonObject challenges = Json.ObjectOf(user.State, "challenge_list");
			JsonArray cleared = Json.ArrayOf(challenges, "cleared");
			JsonArray doing = Json.ArrayOf(challenges, "doing");
			List<long> clearedIds = Json.Ids(cleared, "challenge_id");
			foreach (JsonNode node in master.Table("Challenges"))
			{
				JsonObject challenge = node as JsonObject;
				long id = Json.GetLong(challenge, "challenge_id");
				if (Json.GetInt(challenge, "type_id") != typeId || clearedIds.Contains(id))
				{
					continue;
				}
				JsonNode progress = null;
				foreach (JsonNode row in doing)
				{
					if (Json.GetLong(row as JsonObject, "challenge_id") == id)
					{
						progress = row;
					}
				}
				if (count >= Json.GetInt(challenge, "count"))
				{
					if (progress != null)
					{
						doing.Remove(progress);
					}
					cleared.Add(new JsonObject { ["challenge_id"] = id });
				}
				else if (progress != null)
				{
					progress["count"] = count;
				}
				else
				{
					doing.Add(new JsonObject { ["challenge_id"] = id, ["count"] = count });
				}
			}
		}

		/// <summary>{} -> {card: [card_id...]}: the distinct master card ids of the user's cards.</summary>
		int CardList(User user, JsonObject body, JsonObject reply)
		{
			reply["card"] = DistinctIds(user.Rows("card"), NewUser.CardIdKey);
			return ResultCodes.Success;
		}

		/// <summary>{} -> {finished: [challenge_id...]}: the user's cleared challenges.</summary>
		int ChallengeInfo(User user, JsonObject body, JsonObject reply)
		{
			JsonObject challenges = Json.GetObject(user.State, "challenge_list");
			reply["finished"] = DistinctIds(Json.GetArray(challenges, "cleared"), "challenge_id");
			return ResultCodes.Success;
		}

		/// <summary>The distinct values of one number member of rows, as a JSON array.</summary>
		static JsonArray DistinctIds(JsonArray rows, string key)
		{
			var result = new JsonArray();
			foreach (long id in Json.Ids(rows, key))
			{
				result.Add(id);
			}
			return result;
		}
	}
}
