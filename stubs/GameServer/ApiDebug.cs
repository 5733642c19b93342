// Stand-in for the game server: the debug calls (debug/*) of the client's debug menu, which set
// values of the user's state directly: item and stone counts, level and stamina, card, gadget and
// character levels, login counts, and the user's id.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>debug/user actions (ApiConstants.Debug_SetUserActions).</summary>
		const int DebugUserLevel = 1;
		const int DebugUserStamina = 2;

		/// <summary>debug/login_info actions: 1 clears the login counts, 2 sets those given (-1 leaves one as it is).</summary>
		const int DebugLoginClear = 1;
		const int DebugLoginSet = 2;

		void AddDebugRoutes()
		{
			Add("debug/item", true, DebugItem);
			Add("debug/stone", true, DebugStone);
			Add("debug/user", true, DebugUser);
			Add("debug/card_set", true, DebugCardSet);
			Add("debug/gadget_set", true, DebugGadgetSet);
			Add("debug/character", true, DebugCharacter);
			Add("debug/login_info", true, DebugLoginInfo);
			Add("debug/info", true, DebugInfo);
		}

		/// <summary>{id, num} -> {item}: the item of the master is set to num (not below 0), with no max_count.</summary>
		int DebugItem(User user, JsonObject body, JsonObject reply)
		{
			int itemId = Json.GetInt(body, "id");
			if (master.Row("Items", "item_id", itemId) == null)
			{
				return ResultCodes.UnknownObject;
			}
			SetItem(user, itemId, Math.Max(0, Json.GetLong(body, "num")));
			reply["item"] = ItemRows(user, itemId);
			return ResultCodes.Success;
		}

		/// <summary>{id, num} -> {stone}: the stone of the master is set to num (not below 0), with no limit_num.</summary>
		int DebugStone(User user, JsonObject body, JsonObject reply)
		{
			long stoneId = Json.GetLong(body, "id");
			if (master.Row("Stones", "stone_id", stoneId) == null)
			{
				return ResultCodes.UnknownObject;
			}
			JsonNode stone = FindRow(user.Rows("stone"), stoneId);
			if (stone == null)
			{
				stone = new JsonObject { ["id"] = stoneId };
				user.Rows("stone").Add(stone);
			}
			stone["num"] = Math.Max(0, Json.GetLong(body, "num"));
			reply["stone"] = new JsonArray(Json.Clone(stone));
			return ResultCodes.Success;
		}

		/// <summary>{action, value} -> {level} or {stamina, stamina_ts}: the user's level (one of the level master's) or stamina.</summary>
		int DebugUser(User user, JsonObject body, JsonObject reply)
		{
			long value = Json.GetLong(body, "value");
			switch (Json.GetInt(body, "action"))
			{
				case DebugUserLevel:
					if (master.Row("UserLevels", "level", value) == null)
					{
						return ResultCodes.UnknownObject;
					}
					user.State["level"] = value;
					reply["level"] = value;
					return ResultCodes.Success;
				case DebugUserStamina:
					user.State["stamina"] = Math.Max(0, value);
					user.State["stamina_ts"] = Json.Now();
					reply["stamina"] = Json.GetLong(user.State, "stamina");
					reply["stamina_ts"] = Json.GetLong(user.State, "stamina_ts");
					return ResultCodes.Success;
				default:
					return ResultCodes.MissingParameter;
			}
		}

		/// <summary>{level_action, luck_action} -> {card}: every card of the user at that level and luck, within its max_level and max_luck.</summary>
		int DebugCardSet(User user, JsonObject body, JsonObject reply)
		{
			SetLevels(user.Rows("card"), "Cards", NewUser.CardIdKey, Json.GetLong(body, "level_action", 1), Json.GetLong(body, "luck_action", -1));
			reply["card"] = Json.Clone(user.Rows("card"));
			return ResultCodes.Success;
		}

		/// <summary>{level_action} -> {gadget}: every gadget of the user at that level, within its max_level.</summary>
		int DebugGadgetSet(User user, JsonObject body, JsonObject reply)
		{
			SetLevels(user.Rows("gadget"), "Gadgets", NewUser.GadgetIdKey, Json.GetLong(body, "level_action", 1), -1);
			reply["gadget"] = Json.Clone(user.Rows("gadget"));
			return ResultCodes.Success;
		}

		/// <summary>Sets each row's level (and luck, unless -1) to the value, between 1 (0 for luck) and its master's maximum.</summary>
		void SetLevels(JsonArray rows, string table, string key, long level, long luck)
		{
			foreach (JsonObject row in rows.Select(node => node.AsObject()))
			{
				JsonObject rowMaster = master.Row(table, key, Json.GetLong(row, key));
				row["level"] = Math.Clamp(level, 1, Math.Max(1, Json.GetLong(rowMaster, "max_level", 1)));
				if (luck >= 0)
				{
					row["luck"] = Math.Clamp(luck, 0, Json.GetLong(rowMaster, "max_luck"));
				}
			}
		}

		/// <summary>{character_id, level} -> {character}: that character of the user (0: every one) at the level, within the character level master.</summary>
		int DebugCharacter(User user, JsonObject body, JsonObject reply)
		{
			long characterId = Json.GetLong(body, "character_id");
			long maxLevel = master.Table("CharacterLevels").Select(row => Json.GetLong(row.AsObject(), "level")).DefaultIfEmpty(1).Max();
			long level = Math.Clamp(Json.GetLong(body, "level", 1), 1, maxLevel);
			foreach (JsonObject row in user.Rows("character").Select(node => node.AsObject()))
			{
				if (characterId == 0 || Json.GetLong(row, "character_id") == characterId)
				{
					row["level"] = level;
				}
			}
			reply["character"] = Json.Clone(user.Rows("character"));
			return ResultCodes.Success;
		}

		/// <summary>
		/// {action, total, continue, comeback, comeback_times, offset_day} -> {}: action 1 forgets the
		/// days logged in on, so the next login is a first one; action 2 sets the total of days when
		/// given (not -1), the days in a row likewise (continue), and an offset_day above 0 moves the
		/// last login that many days back, so the next login grants the day's bonus again (and, that
		/// many days away, a comeback). The server keeps no comeback counts.
		/// </summary>
		int DebugLoginInfo(User user, JsonObject body, JsonObject reply)
		{
			switch (Json.GetInt(body, "action"))
			{
				case DebugLoginClear:
					user.LoginDays = 0;
					user.ContinueDays = 0;
					user.LastLoginDay = null;
					return ResultCodes.Success;
				case DebugLoginSet:
					long total = Json.GetLong(body, "total", -1);
					if (total >= 0)
					{
						user.LoginDays = (int)total;
					}
					long days = Json.GetLong(body, "continue", -1);
					if (days >= 0)
					{
						user.ContinueDays = (int)days;
					}
					int offset = Json.GetInt(body, "offset_day");
					if (offset > 0 && user.LastLoginDay != null)
					{
						user.LastLoginDay = DateTime.Parse(user.LastLoginDay).AddDays(-offset).ToString("yyyy-MM-dd");
					}
					return ResultCodes.Success;
				default:
					return ResultCodes.MissingParameter;
			}
		}

		/// <summary>{} -> {user_id}: the user's id, the number of its view id.</summary>
		int DebugInfo(User user, JsonObject body, JsonObject reply)
		{
			reply["user_id"] = long.Parse(Json.GetString(user.State, "view_id"));
			return ResultCodes.Success;
		}
	}
}
