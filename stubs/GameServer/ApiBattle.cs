// Stand-in for the game server: the battle calls (quest/start, quest/status), computed from the
// request, the user's state and the master data. A started quest is kept in User.RunningQuests
// until quest/end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>The quest multi_type that refuses others (Models.MasterData_Quest.MultiTypes.SoloOnly).</summary>
		const int SoloOnly = 1;

		/// <summary>Players of a multiplayer run, the user with the members (MasterData_Quest.MultiPlayerCount).</summary>
		const int MaxMembers = 4;

		void AddBattleRoutes()
		{
			Add("quest/start", true, QuestStart);
			Add("quest/status", true, QuestStatus);
		}

		/// <summary>
		/// {quest_id, deck_id, multi_flg, support_id?, members?, decks?} -> {quest_uuid, stamina,
		/// stamina_ts}: the quest's cost (StaminaCost) is taken from stamina (with what came back over time, up to
		/// the level's max_stamina) and the run gets a new UUID. Refused for a quest that is not in
		/// the master, locked or out of its period, a deck the user does not have, or too little stamina.
		/// With multi_flg 1 (a quest not solo-only) the run is also each member's (view_id in members,
		/// their deck_id at the same index of decks), so that each one's quest/end is answered;
		/// refused for an unknown member or a deck the member does not have.
		/// </summary>
		int QuestStart(User user, JsonObject body, JsonObject reply)
		{
			long questId = Json.GetLong(body, "quest_id", -1);
			JsonObject quest = master.Row("Quests", "quest_id", questId);
			if (quest == null || !IsQuestOpen(user, quest))
			{
				return ResultCodes.UnknownObject;
			}
			long deckId = Json.GetLong(body, "deck_id", -1);
			if (!user.Rows("deck").Any(row => Json.GetLong(row as JsonObject, "deck_id") == deckId))
			{
				return ResultCodes.UnknownObject;
			}
			bool multi = Json.GetInt(body, "multi_flg") == 1;
			JsonArray memberIds = Json.GetArray(body, "members");
			List<long> deckIds = AllNumbers(Json.GetArray(body, "decks"));
			var members = new List<User>();
			if (multi && (Json.GetInt(quest, "multi_type") == SoloOnly || memberIds.Count != deckIds.Count || memberIds.Count >= MaxMembers))
			{
				return ResultCodes.UnknownObject;
			}
			for (int i = 0; multi && i < memberIds.Count; i++)
			{
				User member = users.FindByViewId(memberIds[i] is JsonValue ? memberIds[i].ToString() : null);
				if (member == null || !member.Rows("deck").Any(row => Json.GetLong(row as JsonObject, "deck_id") == deckIds[i]))
				{
					return ResultCodes.UnknownObject;
				}
				members.Add(member);
			}
			long max = Json.GetLong(master.Row("UserLevels", "level", Json.GetInt(user.State, "level", 1)), "max_stamina");
			long stamina = Math.Min(CurrentStamina(user), Math.Max(max, Json.GetLong(user.State, "stamina")));
			long cost = StaminaCost(quest);
			if (stamina < cost)
			{
				return ResultCodes.NotEnoughItems;
			}
			user.State["stamina"] = stamina - cost;
			user.State["stamina_ts"] = Json.Now();

			string uuid = Guid.NewGuid().ToString();
			user.RunningQuests[uuid] = questId;
			foreach (User member in members)
			{
				member.RunningQuests[uuid] = questId;
			}
			reply["quest_uuid"] = uuid;
			reply["stamina"] = stamina - cost;
			reply["stamina_ts"] = Json.GetLong(user.State, "stamina_ts");
			return ResultCodes.Success;
		}

		/// <summary>{quest_uuid} -> {quest_id}: the quest of a run started and not ended yet.</summary>
		int QuestStatus(User user, JsonObject body, JsonObject reply)
		{
			string uuid = Json.GetString(body, "quest_uuid");
			if (string.IsNullOrEmpty(uuid))
			{
				return ResultCodes.MissingParameter;
			}
			long questId;
			if (!user.RunningQuests.TryGetValue(uuid, out questId))
			{
				return ResultCodes.UnknownObject;
			}
			reply["quest_id"] = questId;
			return ResultCodes.Success;
		}

		/// <summary>
		/// The quest's cost, or with running stamina campaigns (type_id 1) the cost divided by their
		/// summed val as a percentage (200 halves it), floored, as the quest list shows it.
		/// </summary>
		long StaminaCost(JsonObject quest)
		{
			long now = Json.Now();
			var campaigns = master.Table("QuestCampaigns").Select(row => row.AsObject())
				.Where(row => Json.GetLong(row, "quest_id") == Json.GetLong(quest, "quest_id") && Json.GetInt(row, "type_id") == 1
					&& Json.GetLong(row, "opened_at") <= now && now <= Json.GetLong(row, "closed_at")).ToList();
			long cost = Json.GetLong(quest, "cost");
			return campaigns.Count == 0 ? cost : Math.Max(0, cost * 100 / campaigns.Sum(row => Json.GetLong(row, "val")));
		}

		/// <summary>Unlocked (its unlock_quest_id won) and within its period, as the quest menus show it.</summary>
		bool IsQuestOpen(User user, JsonObject quest)
		{
			long unlockId = Json.GetLong(quest, "unlock_quest_id");
			if (unlockId > 0 && !user.Rows("quest").Any(row => Json.GetLong(row as JsonObject, "quest_id") == unlockId && Json.GetLong(row as JsonObject, "win_cnt") > 0))
			{
				return false;
			}
			long now = Json.Now();
			long openedAt = Json.GetLong(quest, "opened_at");
			long closedAt = Json.GetLong(quest, "closed_at");
			return openedAt <= now && (closedAt <= 0 || now <= closedAt);
		}
	}
}
