/*
 * Shows one of several kinds of inventory or reward entry inside a single slot. Each kind's child
 * view is created from its prefab the first time it is needed and reused after that. Every typed
 * Initialize overload runs the same steps: create the child if its property is null, pass the data
 * to it, then make it the only visible child through ActivateTargetEntryAndDeactivateOthers. The
 * reward-based overloads look up master data by object id and hand off to the typed overloads.
 * entryTypePair and activeEntryType record which children exist and which one is shown, and taps
 * from the character child are re-raised to OnTapped subscribers with this slot as the argument.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIGenericEntry : MonoBehaviour
{
	/// <summary>
	/// Keys for entryTypePair and the value of activeEntryType; None means no Initialize call has
	/// run yet.
	/// </summary>
	private enum EntryType
	{
		None,
		ItemEntry,
		TicketEntry,
		CardEntry,
		StoneEntry,
		CharacterEntry,
		GadgetEntry
	}

	/// <summary>
	/// Parent transform for every child created by the Generate methods.
	/// </summary>
	[SerializeField]
	private Transform holder;

	[SerializeField]
	private Image inputLockImage;

	[Space(10f)]
	[SerializeField]
	private UIItemEntry itemEntryPrefab;

	[SerializeField]
	private UITicketEntry ticketEntryPrefab;

	[SerializeField]
	private UICardEntry cardEntryPrefab;

	[SerializeField]
	private UIGadgetEntry gadgetEntryPrefab;

	[SerializeField]
	private UIStoneEntry stoneEntryPrefab;

	[SerializeField]
	private UICharacterStatusEntry characterEntryPrefab;

	public UIItemEntry ItemEntry
	{
		get;
		private set;
	}

	public UITicketEntry TicketEntry
	{
		get;
		private set;
	}

	public UICardEntry CardEntry
	{
		get;
		private set;
	}

	public UIGadgetEntry GadgetEntry
	{
		get;
		private set;
	}

	public UIStoneEntry StoneEntry
	{
		get;
		private set;
	}

	public UICharacterStatusEntry CharacterStatusEntry
	{
		get;
		private set;
	}

	/// <summary>
	/// One child per entry type, added only by the Generate methods;
	/// ActivateTargetEntryAndDeactivateOthers walks it to toggle visibility.
	/// </summary>
	private Dictionary<EntryType, MonoBehaviour> entryTypePair = new Dictionary<EntryType, MonoBehaviour>();

	private Action<UIGenericEntry> onTapped;

	private EntryType activeEntryType;

	/// <summary>
	/// Null until the first Initialize; otherwise the GameObject of the child chosen last, looked
	/// up through entryTypePair.
	/// </summary>
	public GameObject ActiveEntry
	{
		get
		{
			if (activeEntryType == EntryType.None)
			{
				return null;
			}
			return entryTypePair[activeEntryType].gameObject;
		}
	}

	/// <summary>
	/// Add and remove retry a compare-and-swap until no other thread has replaced the delegate in
	/// between, so concurrent subscriptions do not drop each other.
	/// </summary>
	public event Action<UIGenericEntry> OnTapped
	{
		add
		{
			Action<UIGenericEntry> action = onTapped;
			Action<UIGenericEntry> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onTapped, (Action<UIGenericEntry>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<UIGenericEntry> action = onTapped;
			Action<UIGenericEntry> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onTapped, (Action<UIGenericEntry>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Dictionary.Add throws on a key that is already present, so this runs only behind the
	/// ItemEntry null check in the Initialize overloads. SetParent with false keeps the prefab's
	/// local layout instead of preserving its world position.
	/// </summary>
	private void GenerateItemEntry()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(itemEntryPrefab.gameObject);
		gameObject.transform.SetParent(holder, false);
		gameObject.GetComponent<RectTransform>().Stretch();
		ItemEntry = gameObject.GetComponent<UIItemEntry>();
		entryTypePair.Add(EntryType.ItemEntry, ItemEntry);
	}

	/// <summary>
	/// Shows the item without a count; the next overload shows it with one.
	/// </summary>
	public void Initialize(MasterData_Item item)
	{
		if (ItemEntry == null)
		{
			GenerateItemEntry();
		}
		ItemEntry.Initialize(item);
		ActivateTargetEntryAndDeactivateOthers(EntryType.ItemEntry);
	}

	public void Initialize(MasterData_Item item, int count)
	{
		if (ItemEntry == null)
		{
			GenerateItemEntry();
		}
		ItemEntry.Initialize(item, count);
		ActivateTargetEntryAndDeactivateOthers(EntryType.ItemEntry);
	}

	private void OnTapEntry_Item(UIItemEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateTicketEntry()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(ticketEntryPrefab.gameObject);
		gameObject.transform.SetParent(holder, false);
		gameObject.GetComponent<RectTransform>().Stretch();
		TicketEntry = gameObject.GetComponent<UITicketEntry>();
		entryTypePair.Add(EntryType.TicketEntry, TicketEntry);
	}

	public void Initialize(MasterData_Ticket ticket, int count)
	{
		if (TicketEntry == null)
		{
			GenerateTicketEntry();
		}
		TicketEntry.Initialize(ticket, count);
		ActivateTargetEntryAndDeactivateOthers(EntryType.TicketEntry);
	}

	private void OnTapEntry_Ticket(UITicketEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateCardEntry()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(cardEntryPrefab.gameObject);
		gameObject.transform.SetParent(holder, false);
		gameObject.GetComponent<RectTransform>().Stretch();
		CardEntry = gameObject.GetComponent<UICardEntry>();
		entryTypePair.Add(EntryType.CardEntry, CardEntry);
	}

	public void Initialize(UserCard card)
	{
		if (CardEntry == null)
		{
			GenerateCardEntry();
		}
		CardEntry.Initialize(card);
		ActivateTargetEntryAndDeactivateOthers(EntryType.CardEntry);
	}

	public void Initialize(PlayerCharacterModel model)
	{
		if (CardEntry == null)
		{
			GenerateCardEntry();
		}
		CardEntry.Initialize(model);
		ActivateTargetEntryAndDeactivateOthers(EntryType.CardEntry);
	}

	/// <summary>
	/// Copies the lesson reward's id, type and amount into a RewardInfo so it follows the same
	/// lookup path as every other reward.
	/// </summary>
	public void Initialize(MasterData_LessonRewardObject rewardObj)
	{
		RewardInfo rewardInfo = new RewardInfo();
		rewardInfo.object_id = rewardObj.object_id;
		rewardInfo.object_type = rewardObj.object_type;
		rewardInfo.num = rewardObj.num;
		// The cast picks the IRewardInfo overload below rather than another Initialize overload.
		Initialize((IRewardInfo)rewardInfo);
	}

	/// <summary>
	/// Chooses the child by reward type and loads its master data by object_id. Card and Gadget
	/// rewards build a fresh model, while Item, Stone and Ticket rewards pass info.num as the count
	/// to show.
	/// </summary>
	public void Initialize(IRewardInfo info)
	{
		switch (info.ObjectType)
		{
		case ApiConstants.ObjectTypes.Card:
		{
			MasterData_Card cardForCardId = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(info.object_id);
			int userCharacterLevelForCard = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterLevelForCard(cardForCardId);
			// The card is paired with the player's current level for that card's character, looked
			// up from user data, so the card view reflects that level.
			PlayerCharacterModel model = new PlayerCharacterModel(cardForCardId, 1, userCharacterLevelForCard);
			Initialize(model);
			break;
		}
		case ApiConstants.ObjectTypes.Gadget:
		{
			MasterData_Gadget gadgetForGadgetId = MonoSingleton<WebModelData>.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(info.object_id);
			GadgetDataModel model2 = new GadgetDataModel(gadgetForGadgetId, 1);
			Initialize(model2);
			break;
		}
		case ApiConstants.ObjectTypes.Item:
		{
			MasterData_Item item = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(info.object_id);
			Initialize(item, info.num);
			break;
		}
		case ApiConstants.ObjectTypes.Stone:
			Initialize(MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(info.object_id), info.num);
			break;
		case ApiConstants.ObjectTypes.Ticket:
		{
			MasterData_Ticket masterData_Ticket = MonoSingleton<WebModelData>.GetInstance.MasterData.Tickets.GetMasterData_Ticket(info.object_id);
			Initialize(masterData_Ticket, info.num);
			break;
		}
		// An unknown type only logs; the child shown before stays visible and unchanged.
		default:
			Debug.LogError("Unsupported object type : " + info.ObjectType);
			break;
		}
	}

	private void OnTapEntry_Card(UICardEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateGadgetEntry()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(gadgetEntryPrefab.gameObject);
		gameObject.transform.SetParent(holder, false);
		gameObject.GetComponent<RectTransform>().Stretch();
		GadgetEntry = gameObject.GetComponent<UIGadgetEntry>();
		entryTypePair.Add(EntryType.GadgetEntry, GadgetEntry);
	}

	public void Initialize(UserGadget gadget)
	{
		if (GadgetEntry == null)
		{
			GenerateGadgetEntry();
		}
		GadgetEntry.Initialize(gadget);
		ActivateTargetEntryAndDeactivateOthers(EntryType.GadgetEntry);
	}

	public void Initialize(GadgetDataModel model)
	{
		if (GadgetEntry == null)
		{
			GenerateGadgetEntry();
		}
		GadgetEntry.Initialize(model);
		ActivateTargetEntryAndDeactivateOthers(EntryType.GadgetEntry);
	}

	private void GenerateStoneEntry()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(stoneEntryPrefab.gameObject);
		gameObject.transform.SetParent(holder, false);
		gameObject.GetComponent<RectTransform>().Stretch();
		StoneEntry = gameObject.GetComponent<UIStoneEntry>();
		entryTypePair.Add(EntryType.StoneEntry, StoneEntry);
	}

	public void Initialize(MasterData_Stone stone, int count)
	{
		if (StoneEntry == null)
		{
			GenerateStoneEntry();
		}
		// The count goes in as the third argument, and the total-count display is switched off
		// right after so only the reward amount shows.
		StoneEntry.Initialize(stone, 0, count);
		StoneEntry.IsTotalCountVisible = false;
		ActivateTargetEntryAndDeactivateOthers(EntryType.StoneEntry);
	}

	public void Initialize(UserStone stone)
	{
		if (StoneEntry == null)
		{
			GenerateStoneEntry();
		}
		StoneEntry.Initialize(stone);
		ActivateTargetEntryAndDeactivateOthers(EntryType.StoneEntry);
	}

	private void OnTapEntry_Stone(UIStoneEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateCharacterStatusEntry()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(characterEntryPrefab.gameObject);
		gameObject.transform.SetParent(holder, false);
		gameObject.GetComponent<RectTransform>().Stretch();
		CharacterStatusEntry = gameObject.GetComponent<UICharacterStatusEntry>();
		entryTypePair.Add(EntryType.CharacterEntry, CharacterStatusEntry);
	}

	public void Initialize(UserCharacter character)
	{
		if (CharacterStatusEntry == null)
		{
			GenerateCharacterStatusEntry();
		}
		CharacterStatusEntry.Initialize(character);
		// Forwards taps on the character child to OnTapped through OnTapEntry_Character.
		CharacterStatusEntry.OnTapEntry += OnTapEntry_Character;
		ActivateTargetEntryAndDeactivateOthers(EntryType.CharacterEntry);
	}

	private void OnTapEntry_Character(UIEntry<UserCharacter> entry)
	{
		OnTapEntry();
	}

	/// <summary>
	/// Shows the child for the given type and hides every other one. Call it after the Generate
	/// step has stored that type, or ActiveEntry will look up a missing key.
	/// </summary>
	private void ActivateTargetEntryAndDeactivateOthers(EntryType type)
	{
		foreach (KeyValuePair<EntryType, MonoBehaviour> item in entryTypePair)
		{
			// Unity's overloaded equality treats destroyed children as null, so those are skipped
			// rather than touched.
			if (!(item.Value == null))
			{
				bool active = item.Key == type;
				item.Value.gameObject.SetActive(active);
			}
		}
		activeEntryType = type;
	}

	public void SetActiveInputLockImage(bool active)
	{
		inputLockImage.gameObject.SetActive(active);
	}

	/// <summary>
	/// Does nothing when no handlers are subscribed; otherwise passes this slot, not the inner
	/// child, to every handler.
	/// </summary>
	private void OnTapEntry()
	{
		if (onTapped != null)
		{
			onTapped(this);
		}
	}
}
