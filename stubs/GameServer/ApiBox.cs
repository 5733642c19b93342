// Stand-in for the game server: the card and gadget box calls, object/sale and shop/buy, computed
// from the request, the user's state and the master data.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>Item ids (Models.MasterData_Item.Items) the box calls read.</summary>
		const int PaidOrbItem = 1;
		const int FreeOrbItem = 2;
		const int CurrencyItem = 3;
		const int HeroPointItem = 6;

		/// <summary>The object_type of an item (ApiConstants.ObjectTypes.Item).</summary>
		const int ItemObjectType = 3;

		/// <summary>
		/// {user_card_id: [id...], user_gadget_id: [id...]} (either may be left out) -> {item}: the
		/// objects leave the user, who gets each one's master sell_price in currency and sell_point in
		/// hero points (ApiConstants.GetSellPrice and GetSellHeroPointValue), each item up to its
		/// max_count; item holds the new counts of both. Refused whole when an object is not the
		/// user's, is in a deck, or there are more than the SellMaxCount config.
		/// </summary>
		int ObjectSale(User user, JsonObject body, JsonObject reply)
		{
			List<long> cardIds = Numbers(Json.GetArray(body, "user_card_id"));
			List<long> gadgetIds = Numbers(Json.GetArray(body, "user_gadget_id"));
			if (cardIds.Count + gadgetIds.Count == 0)
			{
				return ResultCodes.MissingParameter;
			}
			if (cardIds.Count + gadgetIds.Count > Json.GetInt(ConfigRow("SellMaxCount"), "value", 1))
			{
				return ResultCodes.OverMaxLimit;
			}

			var sold = new List<KeyValuePair<JsonArray, JsonNode>>();
			long price = 0;
			long points = 0;
			foreach (long id in cardIds)
			{
				JsonNode row = FindRow(user.Rows("card"), id);
				if (row == null)
				{
					return ResultCodes.UnknownObject;
				}
				if (InAnyDeck(user, "user_card_id", id))
				{
					return ResultCodes.ObjectInDeck;
				}
				JsonObject card = master.Row("Cards", NewUser.CardIdKey, Json.GetLong(row as JsonObject, NewUser.CardIdKey));
				price += Json.GetLong(card, "sell_price");
				points += Json.GetLong(card, "sell_point");
				sold.Add(new KeyValuePair<JsonArray, JsonNode>(user.Rows("card"), row));
			}
			foreach (long id in gadgetIds)
			{
				JsonNode row = FindRow(user.Rows("gadget"), id);
				if (row == null)
				{
					return ResultCodes.UnknownObject;
				}
				if (InAnyDeck(user, "gadget_id", id))
				{
					return ResultCodes.ObjectInDeck;
				}
				JsonObject gadget = master.Row("Gadgets", NewUser.GadgetIdKey, Json.GetLong(row as JsonObject, NewUser.GadgetIdKey));
				price += Json.GetLong(gadget, "sell_price");
				points += Json.GetLong(gadget, "sell_point");
				sold.Add(new KeyValuePair<JsonArray, JsonNode>(user.Rows("gadget"), row));
			}

			foreach (KeyValuePair<JsonArray, JsonNode> entry in sold)
			{
				entry.Key.Remove(entry.Value);
			}
			SetItem(user, CurrencyItem, System.Math.Min(ItemCount(user, CurrencyItem) + price, ItemMax(CurrencyItem)));
			SetItem(user, HeroPointItem, System.Math.Min(ItemCount(user, HeroPointItem) + points, ItemMax(HeroPointItem)));
			reply["item"] = ItemRows(user, CurrencyItem, HeroPointItem);
			return ResultCodes.Success;
		}

		/// <summary>
		/// {shop_id, num} -> {item}: num purchases of the shop. Each costs the shop's consume_num of
		/// its consume_item_id (orbs, free or paid, are paid from their sum, the free ones first) and
		/// gives the shop's ShopObjects rows; item holds the new counts of the items paid and got.
		/// Refused when the shop is unknown, gives something other than items, the user holds too
		/// little, or an item would pass its max_count (a box extension past the box limit).
		/// </summary>
		int ShopBuy(User user, JsonObject body, JsonObject reply)
		{
			long shopId = Json.GetLong(body, "shop_id", -1);
			long num = Json.GetLong(body, "num", 1);
			JsonObject shop = master.Row("Shops", "shop_id", shopId);
			if (shop == null || num < 1)
			{
				return shop == null ? ResultCodes.UnknownObject : ResultCodes.MissingParameter;
			}

			var gains = new Dictionary<int, long>();
			foreach (JsonNode node in master.Table("ShopObjects"))
			{
				JsonObject shopObject = node as JsonObject;
				if (Json.GetLong(shopObject, "shop_id") != shopId)
				{
					continue;
				}
				if (Json.GetInt(shopObject, "object_type") != ItemObjectType)
				{
					return ResultCodes.UnknownObject;
				}
				int itemId = Json.GetInt(shopObject, "object_id");
				gains[itemId] = (gains.ContainsKey(itemId) ? gains[itemId] : 0) + Json.GetLong(shopObject, "num") * num;
			}
			if (gains.Count == 0)
			{
				return ResultCodes.UnknownObject;
			}

			int payItem = Json.GetInt(shop, "consume_item_id");
			long cost = Json.GetLong(shop, "consume_num") * num;
			bool orbs = payItem == FreeOrbItem || payItem == PaidOrbItem;
			long held = orbs ? ItemCount(user, FreeOrbItem) + ItemCount(user, PaidOrbItem) : ItemCount(user, payItem);
			if (held < cost)
			{
				return ResultCodes.NotEnoughItems;
			}
			foreach (KeyValuePair<int, long> gain in gains)
			{
				long max = ItemMax(gain.Key);
				if (max != 0 && ItemCount(user, gain.Key) + gain.Value > max)
				{
					return ResultCodes.OverMaxLimit;
				}
			}

			var changed = new List<int>();
			if (orbs)
			{
				long fromFree = System.Math.Min(cost, ItemCount(user, FreeOrbItem));
				SetItem(user, FreeOrbItem, ItemCount(user, FreeOrbItem) - fromFree);
				SetItem(user, PaidOrbItem, ItemCount(user, PaidOrbItem) - (cost - fromFree));
				changed.Add(FreeOrbItem);
				changed.Add(PaidOrbItem);
			}
			else
			{
				SetItem(user, payItem, ItemCount(user, payItem) - cost);
				changed.Add(payItem);
			}
			foreach (KeyValuePair<int, long> gain in gains)
			{
				SetItem(user, gain.Key, ItemCount(user, gain.Key) + gain.Value);
				if (!changed.Contains(gain.Key))
				{
					changed.Add(gain.Key);
				}
			}
			reply["item"] = ItemRows(user, changed.ToArray());
			return ResultCodes.Success;
		}

		JsonObject ConfigRow(string key)
		{
			foreach (JsonNode node in master.Table("Configs"))
			{
				if (Json.GetString(node as JsonObject, "key") == key)
				{
					return node as JsonObject;
				}
			}
			return null;
		}

		/// <summary>The distinct numbers of an array, in order; entries that are not numbers are left out.</summary>
		static List<long> Numbers(JsonArray array)
		{
			var numbers = new List<long>();
			foreach (JsonNode node in array)
			{
				long value;
				if (node is JsonValue && ((JsonValue)node).TryGetValue(out value) && !numbers.Contains(value))
				{
					numbers.Add(value);
				}
			}
			return numbers;
		}

		static JsonNode FindRow(JsonArray rows, long id)
		{
			foreach (JsonNode row in rows)
			{
				if (Json.GetLong(row as JsonObject, "id", -1) == id)
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>Whether a deck slot names the id under key (a number, or an array of them).</summary>
		static bool InAnyDeck(User user, string key, long id)
		{
			foreach (JsonNode deck in user.Rows("deck"))
			{
				foreach (JsonNode slot in Json.GetArray(deck as JsonObject, "characters"))
				{
					JsonNode value = (slot as JsonObject)?[key];
					if (value is JsonArray ? Numbers((JsonArray)value).Contains(id) : Json.GetLong(slot as JsonObject, key, -1) == id)
					{
						return true;
					}
				}
			}
			return false;
		}

		static long ItemCount(User user, int itemId)
		{
			JsonNode row = FindItem(user, itemId);
			return row == null ? 0 : Json.GetLong(row as JsonObject, "num");
		}

		/// <summary>The item's max_count in the master, 0 for no limit.</summary>
		long ItemMax(int itemId)
		{
			return Json.GetLong(master.Row("Items", "item_id", itemId), "max_count");
		}

		static void SetItem(User user, int itemId, long count)
		{
			JsonNode row = FindItem(user, itemId);
			if (row == null)
			{
				user.Rows("item").Add(new JsonObject { ["id"] = itemId, ["num"] = count });
			}
			else
			{
				row["num"] = count;
			}
		}

		static JsonNode FindItem(User user, int itemId)
		{
			foreach (JsonNode row in user.Rows("item"))
			{
				if (Json.GetLong(row as JsonObject, "id", -1) == itemId)
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>The rows [{id, num}] of those items, as the login reply's "item" holds them.</summary>
		static JsonArray ItemRows(User user, params int[] itemIds)
		{
			var rows = new JsonArray();
			foreach (int itemId in itemIds)
			{
				rows.Add(new JsonObject { ["id"] = itemId, ["num"] = ItemCount(user, itemId) });
			}
			return rows;
		}
	}
}
