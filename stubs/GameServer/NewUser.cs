// Stand-in for the game server: a new user's state, made from the master data's new-user template.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The template ("new_user" of the master file) holds the login reply's keys with their rows as
	/// the client's models name their members (Models.UserCard, UserItemInfo...), less what the
	/// server assigns: the "id" of each character, card and gadget row, the view id, keys and
	/// stamina. Its deck slots name master ids, {"card_id": 1001, "gadget_ids": [2001]}, which
	/// become the UserDeckCharacter members {"user_card_id", "gadget_id": [user gadget ids]}.
	/// </summary>
	static class NewUser
	{
		/// <summary>The member of a user card row naming its master card (Models.UserCard.card_id).</summary>
		public const string CardIdKey = "card_id";
		public const string GadgetIdKey = "gadget_id";

		/// <summary>The row lists of owned objects; each row gets a new server-wide "id".</summary>
		static readonly string[] OwnedRows = { "character", "card", "gadget" };

		public static JsonObject Make(MasterData master, Users users, string name)
		{
			JsonObject state = (JsonObject)master.NewUser.DeepClone();
			if (!string.IsNullOrEmpty(name))
			{
				state["nickname"] = name;
			}
			state["view_id"] = users.NewViewId();
			state["auth_key"] = Users.Token(32);
			state["support_code"] = Users.Token(8).ToUpperInvariant();

			int level = Json.GetInt(state, "level", 1);
			state["level"] = level;
			state["stamina"] = Json.GetInt(master.Row("UserLevels", "level", level), "max_stamina");
			state["stamina_ts"] = Json.Now();

			long now = Json.Now();
			foreach (string key in OwnedRows)
			{
				JsonArray rows = Json.ArrayOf(state, key);
				for (int i = 0; i < rows.Count; i++)
				{
					var row = new JsonObject { ["id"] = users.NewRowId() };
					foreach (KeyValuePair<string, JsonNode> member in (JsonObject)rows[i])
					{
						row[member.Key] = Json.Clone(member.Value);
					}
					if (key != "character")
					{
						// Got in the template's order, one second apart (Models.UserCard.created_at).
						row["created_at"] = now - (rows.Count - 1 - i);
					}
					if (key == "card" && row["element_id"] == null)
					{
						// A card is of its master card's element unless the row says otherwise.
						row["element_id"] = Json.GetInt(master.Row("Cards", CardIdKey, Json.GetLong(row, CardIdKey)), "element_id");
					}
					rows[i] = row;
				}
			}

			var usedCards = new List<long>();
			var usedGadgets = new List<long>();
			foreach (JsonNode deck in Json.GetArray(state, "deck"))
			{
				var characters = new JsonArray();
				foreach (JsonNode slot in Json.GetArray(deck as JsonObject, "characters"))
				{
					var gadgets = new JsonArray();
					foreach (JsonNode gadgetId in Json.GetArray(slot as JsonObject, "gadget_ids"))
					{
						gadgets.Add(OwnedId(state, "gadget", GadgetIdKey, (long)gadgetId, usedGadgets));
					}
					characters.Add(new JsonObject
					{
						["user_card_id"] = OwnedId(state, "card", CardIdKey, Json.GetLong(slot as JsonObject, CardIdKey), usedCards),
						["gadget_id"] = gadgets
					});
				}
				deck["characters"] = characters;
			}
			return state;
		}

		/// <summary>The id of the first row of state[list] with that master id not yet put in a deck.</summary>
		static long OwnedId(JsonObject state, string list, string key, long masterId, List<long> used)
		{
			foreach (JsonNode row in Json.GetArray(state, list))
			{
				long id = Json.GetLong(row as JsonObject, "id");
				if (Json.GetLong(row as JsonObject, key) == masterId && !used.Contains(id))
				{
					used.Add(id);
					return id;
				}
			}
			throw new System.IO.InvalidDataException("new_user deck names " + key + " " + masterId + " that new_user." + list + " does not hold more of");
		}
	}
}
