// Stand-in for the game server: the calls of the gacha, shop, friend, support and user status
// menus (gacha/draw, shop/buy for stamina and hero point exchanges, shop/purchase, friend/find,
// friend/follow, friend/unfollow, quest/support, user/name, achieve/change) and the "challenge" key
// of the replies that move a challenge, each computed from the request, the user's state and the
// master data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>Shop types (Models.MasterData_Shop.ShopType) answered here; the others are the box's.</summary>
		const int StaminaShop = 1;
		const int ExchangeCharaShop = 4;
		const int ExchangeItemShop = 6;

		const int CardObjectType = 1;
		const int GadgetObjectType = 2;
		const int StoneObjectType = 4;

		const int CardBoxItem = 4;
		const int GadgetBoxItem = 5;

		/// <summary>Gacha types and draw types (Models.MasterData_Gacha.Types, DrawTypes).</summary>
		const int FreeGacha = 1;
		const int DrawsCards = 1;
		const int DrawsGadgets = 2;
		const int MaxFreeDraws = 10;

		/// <summary>Period type of a gacha (Models.MasterData_Period.PeriodTypes.Gacha).</summary>
		const int GachaPeriod = 1;

		/// <summary>Challenge types (Models.MasterData_Challenge.type_id) counted here: draws, follows.</summary>
		const int GachaDrawsChallenge = 2;
		const int FollowsChallenge = 9;

		const int SupportListSize = 10;

		readonly Random random = new Random();

		void AddMenuRoutes()
		{
			Add("gacha/draw", true, GachaDraw);
			Add("shop/purchase", true, ShopPurchase);
			Add("friend/find", true, FriendFind);
			Add("friend/follow", true, FriendFollow);
			Add("friend/unfollow", true, FriendUnfollow);
			Add("quest/support", true, QuestSupport);
			Add("user/name", true, UserName);
			Add("achieve/change", true, AchieveChange);
			Add("present/list", true, PresentList);
		}

		/// <summary>Test hook: changes a user's state (the login reply's keys) as the test needs it.</summary>
		public void EditUser(string viewId, Action<JsonObject> edit)
		{
			edit(users.FindByViewId(viewId).State);
		}

		#region Gacha

		/// <summary>
		/// {gacha_id, draw_count} -> {card, character, gadget, item, stone, stone_get}: draw_count
		/// objects drawn at random by the GachaObjects rates of the gacha, for the price of that
		/// draw count (a free gacha also draws up to 10 at its first price times the count), the
		/// price's GachaBonuses given too. Refused when the gacha is not open, the user holds too
		/// little, or the box drawn into already holds more than its size.
		/// </summary>
		int GachaDraw(User user, JsonObject body, JsonObject reply)
		{
			JsonObject gacha = master.Row("Gachas", "gacha_id", Json.GetLong(body, "gacha_id", -1));
			int count = Json.GetInt(body, "draw_count");
			if (gacha == null || !IsInPeriod(GachaPeriod, Json.GetLong(gacha, "gacha_id")))
			{
				return ResultCodes.UnknownObject;
			}
			List<JsonObject> prices = Rows("GachaPrices", "gacha_id", Json.GetLong(gacha, "gacha_id"));
			JsonObject price = prices.FirstOrDefault(p => Json.GetInt(p, "draw_count") == count);
			long cost = Json.GetLong(price, "consume_num");
			if (price == null && Json.GetInt(gacha, "gacha_type") == FreeGacha && prices.Count > 0 && count > 1 && count <= MaxFreeDraws)
			{
				price = prices[0];
				cost = Json.GetLong(price, "consume_num") * count;
			}
			List<JsonObject> pool = Rows("GachaObjects", "gacha_id", Json.GetLong(gacha, "gacha_id"));
			if (price == null || pool.Count == 0)
			{
				return ResultCodes.UnknownObject;
			}
			int drawType = Json.GetInt(gacha, "draw_type");
			if ((drawType & DrawsCards) != 0 && user.Rows("card").Count > ItemCount(user, CardBoxItem)
				|| (drawType & DrawsGadgets) != 0 && user.Rows("gadget").Count > ItemCount(user, GadgetBoxItem))
			{
				return ResultCodes.BoxFull;
			}
			var changedItems = new List<int>();
			if (!Pay(user, Json.GetInt(price, "consume_item_id"), cost, changedItems))
			{
				return ResultCodes.NotEnoughItems;
			}

			var got = new Got();
			long total = pool.Sum(row => Json.GetLong(row, "rate"));
			for (int i = 0; i < count; i++)
			{
				long roll = (long)(random.NextDouble() * total);
				JsonObject drawn = pool.First(row => (roll -= Json.GetLong(row, "rate")) < 0 || row == pool.Last());
				Give(user, Json.GetInt(drawn, "object_type"), Json.GetLong(drawn, "object_id"), 1, got);
			}
			var stoneGet = new JsonArray();
			foreach (JsonObject bonus in Rows("GachaBonuses", "bonus_id", Json.GetLong(price, "bonus_id")))
			{
				Give(user, Json.GetInt(bonus, "object_type"), Json.GetLong(bonus, "object_id"), Json.GetLong(bonus, "num"), got);
				if (Json.GetInt(bonus, "object_type") == StoneObjectType)
				{
					stoneGet.Add(new JsonObject { ["id"] = Json.GetLong(bonus, "object_id"), ["num"] = Json.GetLong(bonus, "num") });
				}
			}
			got.Items.AddRange(changedItems.Where(id => !got.Items.Contains(id)));
			got.Reply(user, reply);
			reply["stone_get"] = stoneGet;

			user.GachaDraws += count;
			CountChallengesInReply(user, GachaDrawsChallenge, user.GachaDraws, reply);
			return ResultCodes.Success;
		}

		#endregion

		#region Shop

		/// <summary>
		/// shop/buy: the stamina shop and the hero point exchanges here, the other shops by ShopBuy.
		/// </summary>
		int ShopBuyAny(User user, JsonObject body, JsonObject reply)
		{
			JsonObject shop = master.Row("Shops", "shop_id", Json.GetLong(body, "shop_id", -1));
			int type = Json.GetInt(shop, "shop_type");
			if (type == StaminaShop)
			{
				return ShopBuyStamina(user, shop, reply);
			}
			if (type >= ExchangeCharaShop && type <= ExchangeItemShop)
			{
				return ShopBuyExchange(user, shop, reply);
			}
			return ShopBuy(user, body, reply);
		}

		/// <summary>
		/// The stamina shop -> {item, stamina, stamina_ts}: stamina back to the level's max_stamina
		/// for the shop's price. Refused when stamina (with what came back over time) is full.
		/// </summary>
		int ShopBuyStamina(User user, JsonObject shop, JsonObject reply)
		{
			long max = Json.GetLong(master.Row("UserLevels", "level", Json.GetInt(user.State, "level", 1)), "max_stamina");
			if (CurrentStamina(user) >= max)
			{
				return ResultCodes.StaminaFull;
			}
			var changedItems = new List<int>();
			if (!Pay(user, Json.GetInt(shop, "consume_item_id"), Json.GetLong(shop, "consume_num"), changedItems))
			{
				return ResultCodes.NotEnoughItems;
			}
			user.State["stamina"] = max;
			user.State["stamina_ts"] = Json.Now();
			reply["item"] = ItemRows(user, changedItems.ToArray());
			reply["stamina"] = max;
			reply["stamina_ts"] = Json.GetLong(user.State, "stamina_ts");
			return ResultCodes.Success;
		}

		/// <summary>Stamina as stored plus what came back since stamina_ts, by the recovery configs.</summary>
		long CurrentStamina(User user)
		{
			long seconds = Math.Max(1, Json.GetLong(ConfigRow("StaminaRecoverySecond"), "value", 60));
			long points = Json.GetLong(ConfigRow("StaminaRecoveryPoint"), "value", 1);
			return Json.GetLong(user.State, "stamina") + (Json.Now() - Json.GetLong(user.State, "stamina_ts")) / seconds * points;
		}

		/// <summary>
		/// A hero point exchange -> {item, card, character, gadget}: the shop's ShopObjects for its
		/// price. Refused past the shop's max_cnt purchases, when the user holds too little, or an
		/// item would pass its max_count.
		/// </summary>
		int ShopBuyExchange(User user, JsonObject shop, JsonObject reply)
		{
			long shopId = Json.GetLong(shop, "shop_id");
			int bought;
			user.ShopPurchases.TryGetValue(shopId, out bought);
			long maxCount = Json.GetLong(shop, "max_cnt");
			if (maxCount != 0 && bought >= maxCount)
			{
				return ResultCodes.OverMaxLimit;
			}
			List<JsonObject> objects = Rows("ShopObjects", "shop_id", shopId);
			foreach (JsonObject shopObject in objects)
			{
				int itemId = Json.GetInt(shopObject, "object_id");
				if (Json.GetInt(shopObject, "object_type") == ItemObjectType && ItemMax(itemId) != 0
					&& ItemCount(user, itemId) + Json.GetLong(shopObject, "num") > ItemMax(itemId))
				{
					return ResultCodes.OverMaxLimit;
				}
			}
			var got = new Got();
			if (!Pay(user, Json.GetInt(shop, "consume_item_id"), Json.GetLong(shop, "consume_num"), got.Items))
			{
				return ResultCodes.NotEnoughItems;
			}
			foreach (JsonObject shopObject in objects)
			{
				Give(user, Json.GetInt(shopObject, "object_type"), Json.GetLong(shopObject, "object_id"), Json.GetLong(shopObject, "num"), got);
			}
			user.ShopPurchases[shopId] = bought + 1;
			got.Reply(user, reply);
			return ResultCodes.Success;
		}

		/// <summary>
		/// {product_id, transaction_id} -> {item}: a paid store purchase of an orb pack gives its
		/// num paid orbs, once per transaction.
		/// </summary>
		int ShopPurchase(User user, JsonObject body, JsonObject reply)
		{
			JsonObject product = null;
			foreach (JsonNode row in master.Table("PurchaseItems"))
			{
				if (Json.GetString(row as JsonObject, "product_id") == Json.GetString(body, "product_id"))
				{
					product = row as JsonObject;
				}
			}
			string transaction = Json.GetString(body, "transaction_id");
			if (product == null || string.IsNullOrEmpty(transaction))
			{
				return product == null ? ResultCodes.UnknownObject : ResultCodes.MissingParameter;
			}
			if (!user.Transactions.Add(transaction))
			{
				return ResultCodes.OverMaxLimit;
			}
			SetItem(user, PaidOrbItem, ItemCount(user, PaidOrbItem) + Json.GetLong(product, "num"));
			reply["item"] = ItemRows(user, PaidOrbItem);
			return ResultCodes.Success;
		}

		/// <summary>Takes cost of the item (orbs, free or paid, from their sum, the free ones first); false when short.</summary>
		static bool Pay(User user, int itemId, long cost, List<int> changed)
		{
			bool orbs = itemId == FreeOrbItem || itemId == PaidOrbItem;
			long held = orbs ? ItemCount(user, FreeOrbItem) + ItemCount(user, PaidOrbItem) : ItemCount(user, itemId);
			if (held < cost)
			{
				return false;
			}
			if (orbs)
			{
				long fromFree = Math.Min(cost, ItemCount(user, FreeOrbItem));
				SetItem(user, FreeOrbItem, ItemCount(user, FreeOrbItem) - fromFree);
				SetItem(user, PaidOrbItem, ItemCount(user, PaidOrbItem) - (cost - fromFree));
				changed.AddRange(new[] { FreeOrbItem, PaidOrbItem }.Where(id => !changed.Contains(id)));
			}
			else
			{
				SetItem(user, itemId, ItemCount(user, itemId) - cost);
				if (!changed.Contains(itemId))
				{
					changed.Add(itemId);
				}
			}
			return true;
		}

		#endregion

		#region Objects given

		/// <summary>What a call gave, as the reply keys the client merges (UserInfos' Add*/Merge*FromHashtable).</summary>
		class Got
		{
			public readonly JsonArray Cards = new JsonArray();
			public readonly JsonArray Characters = new JsonArray();
			public readonly JsonArray Gadgets = new JsonArray();
			public readonly List<int> Items = new List<int>();
			public readonly List<long> Stones = new List<long>();

			public void Reply(User user, JsonObject reply)
			{
				reply["card"] = Cards;
				reply["character"] = Characters;
				reply["gadget"] = Gadgets;
				reply["item"] = ItemRows(user, Items.ToArray());
				var stones = new JsonArray();
				foreach (long id in Stones)
				{
					stones.Add(Json.Clone(FindRow(user.Rows("stone"), id)));
				}
				reply["stone"] = stones;
			}
		}

		/// <summary>Gives num of the object: new card and gadget rows (and the card's character when new), items up to max_count, stones.</summary>
		void Give(User user, int objectType, long objectId, long num, Got got)
		{
			for (int i = 0; i < num && (objectType == CardObjectType || objectType == GadgetObjectType); i++)
			{
				string list = objectType == CardObjectType ? "card" : "gadget";
				string key = objectType == CardObjectType ? NewUser.CardIdKey : NewUser.GadgetIdKey;
				var row = new JsonObject { ["id"] = users.NewRowId(), [key] = objectId, ["level"] = 1, ["exp"] = 0, ["created_at"] = Json.Now() };
				if (objectType == CardObjectType)
				{
					JsonObject card = master.Row("Cards", NewUser.CardIdKey, objectId);
					row["luck"] = 0;
					row["element_id"] = Json.GetInt(card, "element_id");
					long characterId = Json.GetLong(card, "character_id");
					if (!Json.Ids(user.Rows("character"), "character_id").Contains(characterId))
					{
						var character = new JsonObject { ["id"] = users.NewRowId(), ["character_id"] = characterId, ["level"] = 1, ["exp"] = 0 };
						user.Rows("character").Add(character);
						got.Characters.Add(Json.Clone(character));
					}
				}
				user.Rows(list).Add(row);
				(objectType == CardObjectType ? got.Cards : got.Gadgets).Add(Json.Clone(row));
			}
			if (objectType == ItemObjectType)
			{
				long max = ItemMax((int)objectId);
				long count = ItemCount(user, (int)objectId) + num;
				SetItem(user, (int)objectId, max != 0 ? Math.Min(count, max) : count);
				if (!got.Items.Contains((int)objectId))
				{
					got.Items.Add((int)objectId);
				}
			}
			else if (objectType == StoneObjectType)
			{
				JsonNode stone = FindRow(user.Rows("stone"), objectId);
				if (stone == null)
				{
					stone = new JsonObject { ["id"] = objectId, ["num"] = 0 };
					user.Rows("stone").Add(stone);
				}
				long limit = Json.GetLong(master.Row("Stones", "stone_id", objectId), "limit_num");
				long stones = Json.GetLong(stone as JsonObject, "num") + num;
				stone["num"] = limit != 0 ? Math.Min(stones, limit) : stones;
				if (!got.Stones.Contains(objectId))
				{
					got.Stones.Add(objectId);
				}
			}
		}

		#endregion

		#region Friends and supports

		/// <summary>{follow_id: view id} -> that user as a friend row (Models.UserFriendModel). Refused for an unknown id or one's own.</summary>
		int FriendFind(User user, JsonObject body, JsonObject reply)
		{
			User other = users.FindByViewId(Json.GetString(body, "follow_id"));
			if (other == null || other == user)
			{
				return ResultCodes.UserNotFound;
			}
			foreach (KeyValuePair<string, JsonNode> member in FriendRow(user, other))
			{
				reply[member.Key] = Json.Clone(member.Value);
			}
			return ResultCodes.Success;
		}

		/// <summary>
		/// {follow_id} -> {friend: [the user's row]}: the user follows them. Refused for an unknown
		/// id, one's own, or once the follows reach the level's max_friend_num. Counts the follows
		/// challenges.
		/// </summary>
		int FriendFollow(User user, JsonObject body, JsonObject reply)
		{
			User other = users.FindByViewId(Json.GetString(body, "follow_id"));
			if (other == null || other == user)
			{
				return ResultCodes.UserNotFound;
			}
			if (!user.Follows.Contains(other))
			{
				long max = Json.GetLong(master.Row("UserLevels", "level", Json.GetInt(user.State, "level", 1)), "max_friend_num");
				if (user.Follows.Count >= max)
				{
					return ResultCodes.FollowLimit;
				}
				user.Follows.Add(other);
			}
			reply["friend"] = new JsonArray(FriendRow(user, other));
			CountChallengesInReply(user, FollowsChallenge, user.Follows.Count, reply);
			return ResultCodes.Success;
		}

		/// <summary>{follow_id} -> {friend: [the user's row]}: the user no longer follows them.</summary>
		int FriendUnfollow(User user, JsonObject body, JsonObject reply)
		{
			User other = users.FindByViewId(Json.GetString(body, "follow_id"));
			if (other == null || other == user)
			{
				return ResultCodes.UserNotFound;
			}
			user.Follows.Remove(other);
			reply["friend"] = new JsonArray(FriendRow(user, other));
			return ResultCodes.Success;
		}

		/// <summary>{} -> {list: friend rows}: the users followed, then others, up to 10, each with a leader card.</summary>
		int QuestSupport(User user, JsonObject body, JsonObject reply)
		{
			var list = new JsonArray();
			foreach (User other in user.Follows.Concat(users.All.Where(u => u != user && !user.Follows.Contains(u))).Take(SupportListSize))
			{
				list.Add(FriendRow(user, other));
			}
			reply["list"] = list;
			return ResultCodes.Success;
		}

		/// <summary>The "friend" rows of the login reply: the users followed and the followers.</summary>
		JsonArray FriendRows(User user)
		{
			var rows = new JsonArray();
			foreach (User other in user.Follows.Union(users.All.Where(u => u.Follows.Contains(user))))
			{
				rows.Add(FriendRow(user, other));
			}
			return rows;
		}

		/// <summary>Other as user sees them (Models.UserFriendModel): profile, follow state, leader card (first deck's first card).</summary>
		static JsonObject FriendRow(User user, User other)
		{
			JsonNode leader = null;
			JsonObject firstSlot = Json.GetArray(Json.GetArray(other.State, "deck").FirstOrDefault() as JsonObject, "characters").FirstOrDefault() as JsonObject;
			if (firstSlot != null)
			{
				leader = FindRow(other.Rows("card"), Json.GetLong(firstSlot, "user_card_id"));
			}
			return new JsonObject
			{
				["user"] = new JsonObject
				{
					["view_id"] = Json.GetString(other.State, "view_id"),
					["nickname"] = Json.GetString(other.State, "nickname"),
					["login_ts"] = other.LoginTs,
					["level"] = Json.GetInt(other.State, "level", 1)
				},
				["follow"] = user.Follows.Contains(other),
				["follower"] = other.Follows.Contains(user),
				["main"] = Json.Clone(leader)
			};
		}

		#endregion

		#region User status

		/// <summary>{name} -> {nickname}. Refused when empty or longer than the NicknameCharacterLimit config.</summary>
		int UserName(User user, JsonObject body, JsonObject reply)
		{
			string name = Json.GetString(body, "name");
			if (string.IsNullOrEmpty(name))
			{
				return ResultCodes.MissingParameter;
			}
			if (name.Length > Json.GetLong(ConfigRow("NicknameCharacterLimit"), "value", 10))
			{
				return ResultCodes.OverMaxLimit;
			}
			user.State["nickname"] = name;
			reply["nickname"] = name;
			return ResultCodes.Success;
		}

		/// <summary>
		/// {first_id, conjunction_id, last_id} -> {title}: the title's three words, each 0 (none), an
		/// achievement the user earned (first and last) or a master conjunction.
		/// </summary>
		int AchieveChange(User user, JsonObject body, JsonObject reply)
		{
			long first = Json.GetLong(body, "first_id");
			long conjunction = Json.GetLong(body, "conjunction_id");
			long last = Json.GetLong(body, "last_id");
			List<long> earned = Json.GetArray(user.State, "achievement").Select(n => (long)n).ToList();
			if (first != 0 && !earned.Contains(first) || last != 0 && !earned.Contains(last)
				|| conjunction != 0 && master.Row("Achievement_Conjunctions", "conjunction_id", conjunction) == null)
			{
				return ResultCodes.UnknownObject;
			}
			user.State["title"] = new JsonArray(first, conjunction, last);
			reply["title"] = Json.Clone(user.State["title"]);
			return ResultCodes.Success;
		}

		#endregion

		#region Challenges and master rows

		/// <summary>
		/// Counts the challenges of that type (CountChallenges) and puts the "challenge" key in the
		/// reply when one moved: {clear: [{challenge_id}] newly cleared, doing: [{challenge_id, count}]}.
		/// </summary>
		void CountChallengesInReply(User user, int typeId, int count, JsonObject reply)
		{
			JsonObject challenges = Json.ObjectOf(user.State, "challenge_list");
			List<long> clearedBefore = Json.Ids(Json.ArrayOf(challenges, "cleared"), "challenge_id");
			CountChallenges(user, typeId, count);
			var clear = new JsonArray();
			foreach (long id in Json.Ids(Json.ArrayOf(challenges, "cleared"), "challenge_id").Except(clearedBefore))
			{
				clear.Add(new JsonObject { ["challenge_id"] = id });
				SendChallengeRewards(user, master.Row("Challenges", "challenge_id", id));
				reply["present"] = new JsonObject { ["total"] = Json.GetArray(Json.GetObject(user.State, "present"), "list").Count };
			}
			var doing = new JsonArray();
			foreach (JsonNode row in Json.ArrayOf(challenges, "doing"))
			{
				if (Json.GetInt(master.Row("Challenges", "challenge_id", Json.GetLong(row as JsonObject, "challenge_id")), "type_id") == typeId)
				{
					doing.Add(Json.Clone(row));
				}
			}
			if (clear.Count + doing.Count > 0)
			{
				reply["challenge"] = new JsonObject { ["clear"] = clear, ["doing"] = doing };
			}
		}

		/// <summary>A cleared challenge's rewards (ChallengeRewards) go to the user's present box, titled with its name.</summary>
		void SendChallengeRewards(User user, JsonObject challenge)
		{
			JsonObject box = Json.ObjectOf(user.State, "present");
			JsonArray list = Json.ArrayOf(box, "list");
			foreach (JsonObject reward in Rows("ChallengeRewards", "challenge_id", Json.GetLong(challenge, "challenge_id")))
			{
				list.Add(new JsonObject
				{
					["id"] = users.NewRowId(),
					["title"] = Json.GetString(challenge, "name"),
					["message"] = Json.GetString(challenge, "description"),
					["create_at"] = Json.Now(),
					["object_type"] = Json.GetInt(reward, "object_type"),
					["object_id"] = Json.GetLong(reward, "object_id"),
					["num"] = Json.GetLong(reward, "num")
				});
			}
			box["total"] = list.Count;
		}

		/// <summary>{} -> {list}: the presents waiting in the user's box (Models.UserPresentModel).</summary>
		int PresentList(User user, JsonObject body, JsonObject reply)
		{
			reply["list"] = Json.Clone(Json.ArrayOf(Json.ObjectOf(user.State, "present"), "list"));
			return ResultCodes.Success;
		}

		/// <summary>Whether the server clock is inside the Periods row of that type and id (none: not open).</summary>
		bool IsInPeriod(int type, long id)
		{
			long now = Json.Now();
			return Rows("Periods", "period_type", type).Any(p => Json.GetLong(p, "period_id") == id
				&& Json.GetLong(p, "opened_at") <= now && now < Json.GetLong(p, "closed_at"));
		}

		/// <summary>The rows of a master table whose member key equals id, in order.</summary>
		List<JsonObject> Rows(string table, string key, long id)
		{
			return master.Table(table).OfType<JsonObject>().Where(row => Json.GetLong(row, key, -1) == id).ToList();
		}

		#endregion
	}
}
