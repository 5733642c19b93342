// Stand-in for the game server: the combine, evolution and deck calls (card/combine,
// gadget/combine, card/evolution, gadget/evolution, deck/update), computed from the request, the user's state and the master data by the rules
// the client previews (ApiConstants.GetCombinePrice, GetCombineExpGain, GetSimulatedLuck).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>ApiConstants.CombineExpPerMaterialLevel and CombinePricePerLevel.</summary>
		const int CombineExpPerMaterialLevel = 100;
		const int CombinePricePerLevel = 100;

		/// <summary>The most materials of one combine: cards, gadgets and stone kinds together.</summary>
		const int CombineMaxMaterials = 10;

		/// <summary>MainUI_CombineController.CombineSuccessTypes.Normal.</summary>
		const int CombineSuccessNormal = 1;

		/// <summary>
		/// The rolls of the great and huge successes: a generator of a fixed seed, so that a new
		/// server's combines come out the same from run to run.
		/// </summary>
		readonly System.Random combineRolls = new System.Random(1);

		void AddCombineRoutes()
		{
			Add("card/combine", true, CardCombine);
			Add("gadget/combine", true, GadgetCombine);
			Add("deck/update", true, DeckUpdate);
			Add("card/evolution", true, CardEvolution);
			Add("gadget/evolution", true, GadgetEvolution);
		}

		int CardCombine(User user, JsonObject body, JsonObject reply)
		{
			return Combine(user, body, reply, "card", "base_card_id", "Cards", NewUser.CardIdKey);
		}

		int GadgetCombine(User user, JsonObject body, JsonObject reply)
		{
			return Combine(user, body, reply, "gadget", "base_gadget_id", "Gadgets", NewUser.GadgetIdKey);
		}

		/// <summary>
		/// {base_card_id | base_gadget_id, material_card: [id...], material_gadget: [id...],
		/// material_stone: [{id: stone_id, num}...]} (empty groups left out) -> {type, result, stone,
		/// item}: the materials leave the user; the base gains CombineExpPerMaterialLevel x each
		/// material's level and per stone unit, walking the CardLevels curve of its level_type up to
		/// its max_level; a card base gains one luck per material card of its character, up to
		/// max_luck; the price, CombinePricePerLevel x the base's level x the materials (each stone
		/// unit counted), is taken in currency. type is rolled (RollCombineSuccess): a great or huge
		/// success multiplies the exp by its exp_rate. result is the base's new row, stone the used stones'
		/// counts, item the currency. Refused whole when an object is not the user's, the base is
		/// among the materials or a material is in a deck (CombineNotAllowed / ObjectInDeck), there
		/// are no materials or more than CombineMaxMaterials (stone kinds counted once), the base
		/// can gain nothing (max level, and max luck for a card), or the user holds too few stones
		/// or too little currency.
		/// </summary>
		int Combine(User user, JsonObject body, JsonObject reply, string kind, string baseKey, string table, string masterKey)
		{
			JsonObject baseRow = FindRow(user.Rows(kind), Json.GetLong(body, baseKey, -1)) as JsonObject;
			if (baseRow == null)
			{
				return ResultCodes.UnknownObject;
			}
			JsonObject baseMaster = master.Row(table, masterKey, Json.GetLong(baseRow, masterKey));
			List<long> cardIds = Numbers(Json.GetArray(body, "material_card"));
			List<long> gadgetIds = Numbers(Json.GetArray(body, "material_gadget"));
			var stones = new List<KeyValuePair<long, long>>();
			foreach (JsonNode stone in Json.GetArray(body, "material_stone"))
			{
				long stoneId = Json.GetLong(stone as JsonObject, "id", -1);
				long num = Json.GetLong(stone as JsonObject, "num");
				if (num > 0 && !stones.Exists(x => x.Key == stoneId))
				{
					stones.Add(new KeyValuePair<long, long>(stoneId, num));
				}
			}
			int count = cardIds.Count + gadgetIds.Count + stones.Count;
			if (count == 0)
			{
				return ResultCodes.MissingParameter;
			}
			if (count > CombineMaxMaterials)
			{
				return ResultCodes.OverMaxLimit;
			}

			int level = Json.GetInt(baseRow, "level", 1);
			int maxLevel = Json.GetInt(baseMaster, "max_level", 1);
			int luck = Json.GetInt(baseRow, "luck");
			int maxLuck = Json.GetInt(baseMaster, "max_luck", 99);
			bool isCard = kind == "card";
			if (level >= maxLevel && (!isCard || luck >= maxLuck))
			{
				return ResultCodes.CombineNotAllowed;
			}

			long exp = 0;
			long units = 0;
			var used = new List<KeyValuePair<JsonArray, JsonNode>>();
			foreach (long id in cardIds)
			{
				if (isCard && id == Json.GetLong(baseRow, "id"))
				{
					return ResultCodes.CombineNotAllowed;
				}
				JsonObject row = FindRow(user.Rows("card"), id) as JsonObject;
				if (row == null)
				{
					return ResultCodes.UnknownObject;
				}
				if (InAnyDeck(user, "user_card_id", id))
				{
					return ResultCodes.ObjectInDeck;
				}
				exp += CombineExpPerMaterialLevel * Json.GetLong(row, "level", 1);
				units++;
				if (isCard && Json.GetLong(master.Row("Cards", NewUser.CardIdKey, Json.GetLong(row, NewUser.CardIdKey)), "character_id", -1) == Json.GetLong(baseMaster, "character_id", -2))
				{
					luck++;
				}
				used.Add(new KeyValuePair<JsonArray, JsonNode>(user.Rows("card"), row));
			}
			foreach (long id in gadgetIds)
			{
				if (!isCard && id == Json.GetLong(baseRow, "id"))
				{
					return ResultCodes.CombineNotAllowed;
				}
				JsonObject row = FindRow(user.Rows("gadget"), id) as JsonObject;
				if (row == null)
				{
					return ResultCodes.UnknownObject;
				}
				if (InAnyDeck(user, "gadget_id", id))
				{
					return ResultCodes.ObjectInDeck;
				}
				exp += CombineExpPerMaterialLevel * Json.GetLong(row, "level", 1);
				units++;
				used.Add(new KeyValuePair<JsonArray, JsonNode>(user.Rows("gadget"), row));
			}
			foreach (KeyValuePair<long, long> stone in stones)
			{
				JsonObject row = FindRow(user.Rows("stone"), stone.Key) as JsonObject;
				if (row == null || Json.GetLong(row, "num") < stone.Value)
				{
					return ResultCodes.NotEnoughItems;
				}
				exp += CombineExpPerMaterialLevel * stone.Value;
				units += stone.Value;
			}
			long price = (long)CombinePricePerLevel * level * units;
			if (ItemCount(user, CurrencyItem) < price)
			{
				return ResultCodes.NotEnoughItems;
			}

			foreach (KeyValuePair<JsonArray, JsonNode> entry in used)
			{
				entry.Key.Remove(entry.Value);
			}
			var stoneRows = new JsonArray();
			foreach (KeyValuePair<long, long> stone in stones)
			{
				JsonObject row = FindRow(user.Rows("stone"), stone.Key) as JsonObject;
				row["num"] = Json.GetLong(row, "num") - stone.Value;
				stoneRows.Add(new JsonObject { ["id"] = stone.Key, ["num"] = Json.GetLong(row, "num") });
			}
			SetItem(user, CurrencyItem, ItemCount(user, CurrencyItem) - price);

			JsonObject success = RollCombineSuccess();
			AddExp(baseRow, Json.GetInt(baseMaster, "level_type"), maxLevel, success == null ? exp : exp * Json.GetLong(success, "exp_rate") / 100);
			if (isCard)
			{
				baseRow["luck"] = System.Math.Min(luck, maxLuck);
			}

			reply["type"] = success == null ? CombineSuccessNormal : Json.GetInt(success, "type");
			reply["result"] = Json.Clone(baseRow);
			reply["stone"] = stoneRows;
			reply["item"] = ItemRows(user, CurrencyItem);
			return ResultCodes.Success;
		}

		/// <summary>
		/// The row of "CombineSuccesses" ({type, rate in percent, exp_rate in percent of the exp}) that
		/// a roll falls in, the rows taking their rates in turn; null for a normal success.
		/// </summary>
		JsonObject RollCombineSuccess()
		{
			double roll = combineRolls.NextDouble() * 100;
			foreach (JsonNode node in master.Table("CombineSuccesses"))
			{
				roll -= Json.GetLong(node.AsObject(), "rate");
				if (roll < 0)
				{
					return node.AsObject();
				}
			}
			return null;
		}

		/// <summary>
		/// Adds exp to a card or gadget row ({level, exp}, exp gained inside the level): each level's
		/// CardLevels exp of the curve is used up in turn, as the client's
		/// MasterData_CardLevels.GetLevelForExpAndType walks it; at maxLevel, or a level without a
		/// row, the exp left stays (0 at the cap).
		/// </summary>
		void AddExp(JsonObject row, int levelType, int maxLevel, long gain)
		{
			int level = Json.GetInt(row, "level", 1);
			long exp = Json.GetLong(row, "exp") + gain;
			while (level < maxLevel)
			{
				JsonObject levelRow = LevelRow(levelType, level);
				long need = Json.GetLong(levelRow, "exp");
				if (levelRow == null || need <= 0 || exp < need)
				{
					break;
				}
				exp -= need;
				level++;
			}
			if (level >= maxLevel)
			{
				exp = 0;
			}
			row["level"] = level;
			row["exp"] = exp;
		}

		JsonObject LevelRow(int levelType, int level)
		{
			foreach (JsonNode row in master.Table("CardLevels"))
			{
				if (Json.GetInt(row as JsonObject, "level_type") == levelType && Json.GetInt(row as JsonObject, "level") == level)
				{
					return row as JsonObject;
				}
			}
			return null;
		}

		/// <summary>The slots of a deck (MainUI_DeckEntry.MaxCharacters) and the gadgets of a slot (MainUI_Deck_CharacterEntry.MaxSubCards).</summary>
		const int DeckMaxCharacters = 3;
		const int DeckMaxGadgets = 2;

		/// <summary>
		/// {deck_id, characters: [{user_card_id, gadget_id: [id...]}...]} -> {deck}: the deck's slots
		/// become those given (user_card_id 0 for an empty slot, which holds no gadget); a deck_id up
		/// to the user level's max_deck_num that the user has no row for is made. deck holds every
		/// deck of the user. Refused whole when the deck_id is past max_deck_num, there are more
		/// than DeckMaxCharacters slots or more than DeckMaxGadgets gadgets in one, the first slot is
		/// empty, an object is not the user's, or a card or gadget is in two places of the deck.
		/// </summary>
		int DeckUpdate(User user, JsonObject body, JsonObject reply)
		{
			long deckId = Json.GetLong(body, "deck_id", -1);
			JsonArray slots = Json.GetArray(body, "characters");
			long maxDecks = System.Math.Max(1, Json.GetLong(master.Row("UserLevels", "level", Json.GetLong(user.State, "level", 1)), "max_deck_num", 1));
			if (deckId < 1 || slots.Count == 0)
			{
				return ResultCodes.MissingParameter;
			}
			if (deckId > maxDecks || slots.Count > DeckMaxCharacters)
			{
				return ResultCodes.OverMaxLimit;
			}
			var characters = new JsonArray();
			var cards = new List<long>();
			var gadgets = new List<long>();
			for (int i = 0; i < slots.Count; i++)
			{
				JsonObject slot = slots[i] as JsonObject;
				long cardId = Json.GetLong(slot, "user_card_id");
				List<long> gadgetIds = Numbers(Json.GetArray(slot, "gadget_id"));
				if (cardId == 0 && (i == 0 || gadgetIds.Count > 0))
				{
					return ResultCodes.MissingParameter;
				}
				if (gadgetIds.Count > DeckMaxGadgets)
				{
					return ResultCodes.OverMaxLimit;
				}
				if (cardId != 0 && (FindRow(user.Rows("card"), cardId) == null || cards.Contains(cardId)))
				{
					return ResultCodes.UnknownObject;
				}
				var slotGadgets = new JsonArray();
				foreach (long gadgetId in gadgetIds)
				{
					if (FindRow(user.Rows("gadget"), gadgetId) == null || gadgets.Contains(gadgetId))
					{
						return ResultCodes.UnknownObject;
					}
					gadgets.Add(gadgetId);
					slotGadgets.Add(gadgetId);
				}
				if (cardId != 0)
				{
					cards.Add(cardId);
				}
				characters.Add(new JsonObject { ["user_card_id"] = cardId, ["gadget_id"] = slotGadgets });
			}

			JsonObject deck = null;
			foreach (JsonNode row in user.Rows("deck"))
			{
				if (Json.GetLong(row as JsonObject, "deck_id") == deckId)
				{
					deck = row as JsonObject;
				}
			}
			if (deck == null)
			{
				deck = new JsonObject { ["deck_id"] = deckId };
				user.Rows("deck").Add(deck);
			}
			deck["characters"] = characters;
			reply["deck"] = Json.Clone(user.Rows("deck"));
			return ResultCodes.Success;
		}

		int CardEvolution(User user, JsonObject body, JsonObject reply)
		{
			return Evolution(user, body, reply, "card", "base_card_id", "Cards", NewUser.CardIdKey, "CardEvolutions");
		}

		int GadgetEvolution(User user, JsonObject body, JsonObject reply)
		{
			return Evolution(user, body, reply, "gadget", "base_gadget_id", "Gadgets", NewUser.GadgetIdKey, "GadgetEvolutions");
		}

		/// <summary>
		/// {base_card_id | base_gadget_id, evolution_id, material_card: [id...], material_gadget:
		/// [id...]} -> {result, item}: the route (CardEvolutions / GadgetEvolutions row of
		/// evolution_id, from the base's master id) turns the base into result_card_id /
		/// result_gadget_id at level 1 with no exp (a card keeps its luck and takes the result's
		/// element); the materials leave the user and the route's price is taken in currency.
		/// Refused whole when the route is not the base's or an object is not the user's
		/// (UnknownObject), the base is below its max level or among the materials
		/// (CombineNotAllowed), a material is in a deck (ObjectInDeck), the materials are not the
		/// route's (master ids, count, a card's required_luck: MissingParameter), or the currency is
		/// short (NotEnoughItems).
		/// </summary>
		int Evolution(User user, JsonObject body, JsonObject reply, string kind, string baseKey, string table, string masterKey, string routeTable)
		{
			JsonObject baseRow = FindRow(user.Rows(kind), Json.GetLong(body, baseKey, -1)) as JsonObject;
			JsonObject route = master.Row(routeTable, "evolution_id", Json.GetLong(body, "evolution_id", -1));
			if (baseRow == null || route == null || Json.GetLong(route, masterKey) != Json.GetLong(baseRow, masterKey))
			{
				return ResultCodes.UnknownObject;
			}
			JsonObject baseMaster = master.Row(table, masterKey, Json.GetLong(baseRow, masterKey));
			if (Json.GetInt(baseRow, "level", 1) < Json.GetInt(baseMaster, "max_level", 1))
			{
				return ResultCodes.CombineNotAllowed;
			}

			var used = new List<KeyValuePair<JsonArray, JsonNode>>();
			foreach (string material in new[] { "card", "gadget" })
			{
				List<long> ids = Numbers(Json.GetArray(body, "material_" + material));
				JsonArray wanted = Json.GetArray(route, "material_" + material);
				if (ids.Count != wanted.Count)
				{
					return ResultCodes.MissingParameter;
				}
				string idKey = material == "card" ? NewUser.CardIdKey : NewUser.GadgetIdKey;
				for (int i = 0; i < ids.Count; i++)
				{
					if (material == kind && ids[i] == Json.GetLong(baseRow, "id"))
					{
						return ResultCodes.CombineNotAllowed;
					}
					JsonObject row = FindRow(user.Rows(material), ids[i]) as JsonObject;
					if (row == null)
					{
						return ResultCodes.UnknownObject;
					}
					if (InAnyDeck(user, material == "card" ? "user_card_id" : "gadget_id", ids[i]))
					{
						return ResultCodes.ObjectInDeck;
					}
					JsonObject want = wanted[i] as JsonObject;
					if (Json.GetLong(row, idKey) != Json.GetLong(want, "object_id") || Json.GetLong(row, "luck") < Json.GetLong(want, "required_luck"))
					{
						return ResultCodes.MissingParameter;
					}
					used.Add(new KeyValuePair<JsonArray, JsonNode>(user.Rows(material), row));
				}
			}
			long price = Json.GetLong(route, "price");
			if (ItemCount(user, CurrencyItem) < price)
			{
				return ResultCodes.NotEnoughItems;
			}

			foreach (KeyValuePair<JsonArray, JsonNode> entry in used)
			{
				entry.Key.Remove(entry.Value);
			}
			SetItem(user, CurrencyItem, ItemCount(user, CurrencyItem) - price);
			long result = Json.GetLong(route, "result_" + masterKey);
			baseRow[masterKey] = result;
			baseRow["level"] = 1;
			baseRow["exp"] = 0;
			if (kind == "card")
			{
				baseRow["element_id"] = Json.GetInt(master.Row(table, masterKey, result), "element_id");
			}

			reply["result"] = Json.Clone(baseRow);
			reply["item"] = ItemRows(user, CurrencyItem);
			return ResultCodes.Success;
		}
	}
}
