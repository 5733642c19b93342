// Stand-in for the game server: quest/end, the end of a quest started by quest/start. A win gives
// the quest's coins and user exp, the drops picked up, the rewards of the sub-missions cleared, the
// luck rewards of each member and the hero points (each sub-mission cleared adds its base_pt to the
// quest's base), and on the quest's first win its achievement_id, each computed from the master data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>The quest result sent (BattlePhaseManager.Results): only a win gives rewards.</summary>
		const int QuestWin = 1;

		/// <summary>The campaign type (Models.MasterData_Quest_Campaign.Types.HeroPoint) whose val (percent) multiplies hero points.</summary>
		const int HeroPointCampaign = 5;

		/// <summary>Hero point rate by the party's total rarity: first key not below the total (the client's Constants.RarityRate).</summary>
		static readonly SortedDictionary<int, double> RarityRate = new SortedDictionary<int, double>
		{
			{ 6, 2 }, { 9, 1.5 }, { 12, 1.2 }, { 999, 1 }
		};

		/// <summary>Hero point rate by the number of members, 2 to 4 (the client's Constants.MultiRate).</summary>
		static readonly Dictionary<int, double> MultiRate = new Dictionary<int, double>
		{
			{ 2, 1.2 }, { 3, 1.5 }, { 4, 2 }
		};

		void AddQuestEndRoute()
		{
			Add("quest/end", true, QuestEnd);
		}

		/// <summary>
		/// {quest_uuid, result, sub_res, drops, members, lucks, rarities, map_coin} -> {quest_reward
		/// {coin, exp, point}, mission_reward, luck_reward [{view_id, reward}], achievement,
		/// add_base_pt, reward (the objects now held), user {exp, level, stamina, stamina_ts}}.
		/// The quest must be one the user started and has not ended; its play is counted in the
		/// user's quest list (total_cnt, and win_cnt on a win).
		/// </summary>
		int QuestEnd(User user, JsonObject body, JsonObject reply)
		{
			string uuid = Json.GetString(body, "quest_uuid");
			long questId;
			if (string.IsNullOrEmpty(uuid) || !user.RunningQuests.TryGetValue(uuid, out questId))
			{
				return ResultCodes.UnknownObject;
			}
			user.RunningQuests.Remove(uuid);
			JsonObject quest = master.Row("Quests", "quest_id", questId);
			bool win = Json.GetInt(body, "result") == QuestWin;
			CountQuestPlay(user, questId, win);

			var got = new Got();
			var questReward = new JsonObject { ["coin"] = 0, ["exp"] = 0, ["point"] = 0 };
			var missionRewards = new JsonArray();
			var luckRewards = new JsonArray();
			var achievements = new JsonArray();
			long addBasePoint = 0;
			if (win)
			{
				long coin = Json.GetLong(quest, "coin") + Json.GetLong(body, "map_coin");
				Give(user, ItemObjectType, CurrencyItem, coin, got);
				long exp = Json.GetLong(quest, "exp");
				AddUserExp(user, exp);
				foreach (long dropId in AllNumbers(Json.GetArray(body, "drops")))
				{
					JsonObject drop = Rows("QuestDrops", "id", dropId).FirstOrDefault(row => Json.GetLong(row, "quest_id") == questId);
					if (drop != null)
					{
						Give(user, Json.GetInt(drop, "object_type"), Json.GetLong(drop, "object_id"), Json.GetLong(drop, "num"), got);
					}
				}
				List<JsonObject> subMissions = Rows("QuestSubMissions", "quest_id", questId);
				foreach (long index in Numbers(Json.GetArray(body, "sub_res")))
				{
					if (index >= 0 && index < subMissions.Count)
					{
						missionRewards.Add(GiveReward(user, subMissions[(int)index], got));
						addBasePoint += Json.GetLong(subMissions[(int)index], "base_pt");
					}
				}
				JsonArray members = Json.GetArray(body, "members");
				List<long> lucks = AllNumbers(Json.GetArray(body, "lucks"));
				for (int i = 0; i < members.Count; i++)
				{
					string viewId = members[i] is JsonValue ? members[i].ToString() : null;
					long luck = i < lucks.Count ? lucks[i] : 0;
					var rewards = new JsonArray();
					foreach (JsonObject row in Rows("QuestLuckRewards", "quest_id", questId).Where(row => Json.GetLong(row, "luck") <= luck))
					{
						// Only the user's own luck rewards are given here; the others' go to them at their own quest/end.
						rewards.Add(viewId == Json.GetString(user.State, "view_id") ? GiveReward(user, row, got) : RewardRow(row));
					}
					luckRewards.Add(new JsonObject { ["view_id"] = viewId, ["reward"] = rewards });
				}
				long point = HeroPoints(quest, addBasePoint, Json.GetInt(body, "rarities"), members.Count);
				Give(user, ItemObjectType, HeroPointItem, point, got);
				questReward["coin"] = coin;
				questReward["exp"] = exp;
				questReward["point"] = point;
				long achievement = Json.GetLong(quest, "achievement_id");
				JsonArray earned = Json.ArrayOf(user.State, "achievement");
				if (achievement > 0 && Json.GetLong(QuestRow(user, questId), "win_cnt") == 1 && !earned.Any(id => (long)id == achievement))
				{
					earned.Add(achievement);
					achievements.Add(achievement);
				}
			}

			var reward = new JsonObject();
			got.Reply(user, reward);
			reply["quest_reward"] = questReward;
			reply["mission_reward"] = missionRewards;
			reply["luck_reward"] = luckRewards;
			reply["achievement"] = achievements;
			reply["add_base_pt"] = addBasePoint;
			reply["reward"] = reward;
			reply["user"] = new JsonObject
			{
				["exp"] = Json.GetLong(user.State, "exp"),
				["level"] = Json.GetLong(user.State, "level"),
				["stamina"] = Json.GetLong(user.State, "stamina"),
				["stamina_ts"] = Json.GetLong(user.State, "stamina_ts")
			};
			return ResultCodes.Success;
		}

		/// <summary>
		/// (base_hero_point + add_base_pt) x the rarity rate x the members' rate (2 to 4) x the open
		/// hero point campaigns' val in percent (when any), rounded down.
		/// </summary>
		long HeroPoints(JsonObject quest, long addBasePoint, int totalRarity, int memberCount)
		{
			double rarityRate = RarityRate.Where(pair => pair.Key >= totalRarity).Select(pair => pair.Value).FirstOrDefault();
			double multiRate = MultiRate.ContainsKey(memberCount) ? MultiRate[memberCount] : 1;
			long now = Json.Now();
			long campaign = Rows("QuestCampaigns", "quest_id", Json.GetLong(quest, "quest_id"))
				.Where(row => Json.GetInt(row, "type_id") == HeroPointCampaign && Json.GetLong(row, "opened_at") <= now && now <= Json.GetLong(row, "closed_at"))
				.Sum(row => Json.GetLong(row, "val"));
			double campaignRate = campaign > 0 ? campaign / 100.0 : 1;
			return (long)Math.Floor((Json.GetLong(quest, "base_hero_point") + addBasePoint) * rarityRate * multiRate * campaignRate);
		}

		/// <summary>Adds user exp (exp counts within the level): each level's required_exp reached is a level up, up to MaxUserLevel.</summary>
		void AddUserExp(User user, long gain)
		{
			long maxLevel = Json.GetLong(ConfigRow("MaxUserLevel"), "value", 99);
			long level = Json.GetLong(user.State, "level", 1);
			long exp = Json.GetLong(user.State, "exp") + gain;
			long required;
			while (level < maxLevel && (required = Json.GetLong(master.Row("UserLevels", "level", level), "required_exp")) > 0 && exp >= required)
			{
				exp -= required;
				level++;
			}
			user.State["level"] = level;
			user.State["exp"] = level >= maxLevel ? 0 : exp;
		}

		/// <summary>The user's quest list row of the quest (Models.UserQuestModel) counts one more play, and a win.</summary>
		static void CountQuestPlay(User user, long questId, bool win)
		{
			JsonObject row = QuestRow(user, questId);
			if (row == null)
			{
				row = new JsonObject { ["quest_id"] = questId, ["total_cnt"] = 0, ["win_cnt"] = 0 };
				user.Rows("quest").Add(row);
			}
			row["total_cnt"] = Json.GetLong(row, "total_cnt") + 1;
			row["win_cnt"] = Json.GetLong(row, "win_cnt") + (win ? 1 : 0);
		}

		static JsonObject QuestRow(User user, long questId)
		{
			return user.Rows("quest").OfType<JsonObject>().FirstOrDefault(q => Json.GetLong(q, "quest_id") == questId);
		}

		/// <summary>Gives the object of a master row {object_type, object_id, num}; answers it as a reward (Models.RewardInfo).</summary>
		JsonObject GiveReward(User user, JsonObject row, Got got)
		{
			Give(user, Json.GetInt(row, "object_type"), Json.GetLong(row, "object_id"), Json.GetLong(row, "num"), got);
			return RewardRow(row);
		}

		/// <summary>Every number of an array, in order, repeats kept (0 for an entry that is not a number).</summary>
		static List<long> AllNumbers(JsonArray array)
		{
			return array.Select(node => node is JsonValue && double.TryParse(node.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) ? (long)value : 0).ToList();
		}

		static JsonObject RewardRow(JsonObject row)
		{
			return new JsonObject
			{
				["object_type"] = Json.GetInt(row, "object_type"),
				["object_id"] = Json.GetLong(row, "object_id"),
				["num"] = Json.GetLong(row, "num")
			};
		}
	}
}
