using System.Collections.Generic;

/// <summary>
/// Codes and kinds shared by the server calls and their replies.
/// </summary>
public static class ApiConstants
{
	/// <summary>
	/// Result of a request: the server's "res" code, or a check of the client's that failed.
	/// Success is read under several names; all of them are 0.
	/// </summary>
	public enum RequestErrors
	{
		NO_ERROR = 0,
		OK = 0,
		None = 0,
		NONE = 0,
		Success = 0,
		RecvMsg = 0,

		NO_RESULT_DATA = -1,
		NO_JSON_DATA = -2,
		NO_TIME_DATA = -3,
		MASTER_DATA_VERSION = -4,

		NO_SESSION = 1001,
		INVALID_UUID = 1002,
		LOGIN_FAILED = 1003,
		/// <summary>The user holds too little of what the request costs.</summary>
		ERROR_NOT_ENOUGH_ITEMS = 1006,
		/// <summary>The request would take a count past its limit (a shop's purchases, an item's max_count).</summary>
		ERROR_OVER_MAX_LIMIT = 1007,
		/// <summary>gacha/draw: the box drawn into already holds more than its size.</summary>
		ERROR_BOX_FULL = 1101,
		/// <summary>shop/buy of stamina: stamina is already full.</summary>
		ERROR_STAMINA_FULL = 1102,
		/// <summary>friend/*: no other user has that view id.</summary>
		ERROR_USER_NOT_FOUND = 1103,
		/// <summary>friend/follow: the follows already reach the user's max_friend_num.</summary>
		ERROR_FOLLOW_LIMIT = 1104,
	}

	/// <summary>
	/// What debug/user sets on the user (sent as its int "action", with the new "value").
	/// </summary>
	public enum Debug_SetUserActions
	{
		UserLevel = 1,
		UserStamina = 2,
	}

	/// <summary>
	/// The tutorial step a user is on once every tutorial is done (TutorialManager's Finished).
	/// </summary>
	public const int TUTORIAL_END_STEP = (int)TutorialManager.TutorialSteps.Finished;

	public enum ObjectTypes
	{
		Card = 1,
		Gadget = 2,
		Item = 3,
		Stone = 4,
		Ticket = 5,
	}

	/// <summary>
	/// None is index 0 of the element colour and sprite tables; the elements follow from 1.
	/// </summary>
	public enum CardElements
	{
		None = 0,
		Fire,
		Water,
		Wind,
		Light,
		Dark,
	}

	public enum CardTypes
	{
		None = 0,
		Attack,
		Defense,
		Speed,
		Technique,
	}

	/// <summary>
	/// Server result codes that are written to the error log when they come back.
	/// </summary>
	public static readonly List<RequestErrors> ErrorToLogs = new List<RequestErrors>()
	{
		RequestErrors.NO_SESSION,
		RequestErrors.INVALID_UUID,
		RequestErrors.LOGIN_FAILED,
	};

	/// <summary>
	/// Requests whose reply is not checked against the loaded master data version.
	/// </summary>
	public static readonly List<string> IgnoreMasterDataUpdateURLs = new List<string>()
	{
		"user/create",
	};

	/// <summary>
	/// Request and reply bodies are MessagePack when true, JSON otherwise.
	/// </summary>
	public static bool UseMsgPack = false;

	/// <summary>
	/// The in-game currency selling the card pays: its master row's sell_price (0 without a row).
	/// The server pays by the same rule.
	/// </summary>
	public static int GetSellPrice(Models.UserCard card)
	{
		return card.Card != null ? card.Card.sell_price : 0;
	}

	public static int GetSellPrice(Models.UserGadget gadget)
	{
		return gadget.Gadget != null ? gadget.Gadget.sell_price : 0;
	}

	/// <summary>
	/// The hero points (MasterData_Item.Items.HeroPoint) selling the card pays: its master row's
	/// sell_point. The server pays by the same rule, up to the item's max_count.
	/// </summary>
	public static int GetSellHeroPointValue(Models.UserCard card)
	{
		return card.Card != null ? card.Card.sell_point : 0;
	}

	public static int GetSellHeroPointValue(Models.UserGadget gadget)
	{
		return gadget.Gadget != null ? gadget.Gadget.sell_point : 0;
	}

	/// <summary>
	/// The exp a material card, a material gadget or one stone gives in a combine, per level of
	/// the material (a stone counts as level 1).
	/// </summary>
	public const int CombineExpPerMaterialLevel = 100;

	/// <summary>
	/// The in-game currency a combine costs per level of the base and per material (each stone
	/// counts once per unit).
	/// </summary>
	public const int CombinePricePerLevel = 100;

	/// <summary>
	/// The in-game currency a combine costs: CombinePricePerLevel x the base's level x the number
	/// of materials (cards, gadgets and every stone unit); e.g. a level 3 base with two cards and
	/// two stones costs 1200. The server takes the same.
	/// </summary>
	public static int GetCombinePrice(Models.IUserObject baseObject, List<UICardEntry> cards, List<UIGadgetEntry> gadgets, List<UIStoneEntry> stones)
	{
		if (baseObject == null)
		{
			return 0;
		}
		int count = cards.Count + gadgets.Count;
		foreach (UIStoneEntry stone in stones)
		{
			count += stone.SelectedCount;
		}
		return CombinePricePerLevel * baseObject.level * count;
	}

	/// <summary>
	/// The exp a combine gives the base: CombineExpPerMaterialLevel x each material card's and
	/// gadget's level, plus CombineExpPerMaterialLevel per stone unit; e.g. two level 1 cards and
	/// one stone give 300. The server gives the same.
	/// </summary>
	public static int GetCombineExpGain(Models.IUserObject baseObject, List<UICardEntry> cards, List<UIGadgetEntry> gadgets, List<UIStoneEntry> stones)
	{
		if (baseObject == null)
		{
			return 0;
		}
		int exp = 0;
		foreach (UICardEntry card in cards)
		{
			exp += CombineExpPerMaterialLevel * card.Card.level;
		}
		foreach (UIGadgetEntry gadget in gadgets)
		{
			exp += CombineExpPerMaterialLevel * gadget.Gadget.level;
		}
		foreach (UIStoneEntry stone in stones)
		{
			exp += CombineExpPerMaterialLevel * stone.SelectedCount;
		}
		return exp;
	}

	/// <summary>
	/// The base card's luck after a combine: one more for each material card of the same
	/// character (MasterData_Card.character_id), up to the card's max_luck. The server gives the
	/// same.
	/// </summary>
	public static int GetSimulatedLuck(Models.UserCard card, List<UICardEntry> cards)
	{
		if (card == null)
		{
			return 0;
		}
		int luck = card.luck;
		Models.MasterData_Card master = card.Card;
		foreach (UICardEntry entry in cards)
		{
			Models.MasterData_Card material = entry.Card.Card;
			if (master != null && material != null && material.character_id == master.character_id)
			{
				luck++;
			}
		}
		if (master != null && luck > master.max_luck)
		{
			luck = master.max_luck;
		}
		return luck;
	}
}
