using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One evolution route of the Evolution menu: the object the base becomes, the price, and a slot
/// per material the route takes. A slot's tap opens the controller's material menu for it; the
/// slots are first filled automatically with the first usable objects.
/// </summary>
public class MainUI_EvolutionEntry : MonoBehaviour
{
	public MainUI_EvolutionController EvolutionController;
	public UIObjectDetails CardDetails;
	public Text PriceText;
	public Text MaterialsText;

	public Color CanPayPriceColor = Color.white;
	public Color CanNotPayPriceColor = Color.red;

	public IMasterData_ObjectEvolution CardEvolution { get; private set; }

	/// <summary>
	/// The card chosen for each card material of the route, in its order (null while not chosen).
	/// </summary>
	public List<UserCard> SelectedUserCards { get; private set; } = new List<UserCard>();

	/// <summary>
	/// The gadget chosen for each gadget material of the route, in its order (null while not
	/// chosen).
	/// </summary>
	public List<UserGadget> SelectedUserGadgets { get; private set; } = new List<UserGadget>();

	private int openedSlot = -1;

	public void Initialize(IMasterData_ObjectEvolution evolution)
	{
		CardEvolution = evolution;
		IUserObject baseObject = WebModelData.GetInstance.CurrentEvolutionBase;
		if (evolution.ObjectType == ApiConstants.ObjectTypes.Card)
		{
			MasterData_Card result = WebModelData.GetInstance.MasterData.Cards.GetCardForCardId(evolution.ResultObjectID);
			UserCard baseCard = baseObject as UserCard;
			CardDetails.Initialize(new PlayerCharacterModel(result, 1, WebModelData.GetInstance.UserInfos.GetUserCharacterLevelForCard(result), baseCard != null ? baseCard.luck : 0));
		}
		else
		{
			MasterData_Gadget result = WebModelData.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(evolution.ResultObjectID);
			CardDetails.Initialize(new GadgetDataModel(result, 1));
		}
		RefreshAutoSelect();
	}

	/// <summary>
	/// Empties the slots, then fills each with the first object of its master id that is usable:
	/// not the base, not in another slot, not in a deck, not a favorite, and for a card with the
	/// required luck.
	/// </summary>
	public void RefreshAutoSelect()
	{
		Reset();
		if (CardEvolution == null)
		{
			return;
		}
		UserInfos infos = WebModelData.GetInstance.UserInfos;
		foreach (IMasterData_ObjectEvolMaterial material in CardEvolution.CardMaterials)
		{
			SelectedUserCards.Add(infos.card.Find(x => x.card_id == material.object_id && CanUseCard(x, material)));
		}
		foreach (IMasterData_ObjectEvolMaterial material in CardEvolution.GadgetMaterials)
		{
			SelectedUserGadgets.Add(infos.gadget.Find(x => x.gadget_id == material.object_id && CanUseGadget(x)));
		}
		Refresh();
	}

	bool CanUseCard(UserCard card, IMasterData_ObjectEvolMaterial material)
	{
		IUserObject baseObject = WebModelData.GetInstance.CurrentEvolutionBase;
		bool isBase = baseObject != null && baseObject.ObjectType == ApiConstants.ObjectTypes.Card && baseObject.id == card.id;
		return !isBase && !SelectedUserCards.Contains(card) && card.luck >= material.required_luck
			&& !WebModelData.GetInstance.UserInfos.AnyDeckContainsUserCard(card.id) && !card.IsFavorite;
	}

	bool CanUseGadget(UserGadget gadget)
	{
		IUserObject baseObject = WebModelData.GetInstance.CurrentEvolutionBase;
		bool isBase = baseObject != null && baseObject.ObjectType == ApiConstants.ObjectTypes.Gadget && baseObject.id == gadget.id;
		return !isBase && !SelectedUserGadgets.Contains(gadget)
			&& !WebModelData.GetInstance.UserInfos.AnyDeckContainsGadget(gadget.id) && !gadget.IsFavorite;
	}

	public void Reset()
	{
		SelectedUserCards.Clear();
		SelectedUserGadgets.Clear();
		openedSlot = -1;
	}

	/// <summary>
	/// The base is at its max level, every slot is filled and the price can be paid.
	/// </summary>
	public bool CanEvolve()
	{
		IUserObject baseObject = WebModelData.GetInstance.CurrentEvolutionBase;
		return CardEvolution != null && baseObject != null && baseObject.IsMaxLevel
			&& !SelectedUserCards.Contains(null) && !SelectedUserGadgets.Contains(null)
			&& SelectedUserCards.Count == CardEvolution.CardMaterials.Count && SelectedUserGadgets.Count == CardEvolution.GadgetMaterials.Count
			&& WebModelData.GetInstance.UserInfos.GetInGameCurrency() >= CardEvolution.price;
	}

	void Refresh()
	{
		PriceText.text = CardEvolution.price.ToString();
		PriceText.color = WebModelData.GetInstance.UserInfos.GetInGameCurrency() >= CardEvolution.price ? CanPayPriceColor : CanNotPayPriceColor;
		List<string> names = new List<string>();
		for (int i = 0; i < SelectedUserCards.Count; i++)
		{
			names.Add(SelectedUserCards[i] != null ? SelectedUserCards[i].Card.card_name : "-");
		}
		for (int i = 0; i < SelectedUserGadgets.Count; i++)
		{
			names.Add(SelectedUserGadgets[i] != null ? SelectedUserGadgets[i].Gadget.gadget_name : "-");
		}
		MaterialsText.text = string.Join(", ", names.ToArray());
		if (EvolutionController != null)
		{
			EvolutionController.EvolveButton.interactable = CanEvolve();
		}
	}

	/// <summary>
	/// Slot index: the card materials first, then the gadget materials.
	/// </summary>
	public void OnTap_MaterialSlot(int index)
	{
		MainUI_Evolution_ObjectMaterialMenu menu = EvolutionController.MaterialSelectionMenu;
		menu.OnTap_CardEntry -= onTap_CardEntry;
		menu.OnTap_GadgetEntry -= onTap_GadgetEntry;
		if (index < 0 || index >= CardEvolution.CardMaterials.Count + CardEvolution.GadgetMaterials.Count)
		{
			return;
		}
		openedSlot = index;
		if (index < CardEvolution.CardMaterials.Count)
		{
			menu.OnTap_CardEntry += onTap_CardEntry;
			menu.openMenu(CardEvolution.CardMaterials[index], SelectedUserCards, SelectedUserCards[index]);
		}
		else
		{
			int gadgetIndex = index - CardEvolution.CardMaterials.Count;
			menu.OnTap_GadgetEntry += onTap_GadgetEntry;
			menu.openMenu(CardEvolution.GadgetMaterials[gadgetIndex], SelectedUserGadgets, SelectedUserGadgets[gadgetIndex]);
		}
	}

	void onTap_CardEntry(UICardEntry entry)
	{
		EvolutionController.MaterialSelectionMenu.OnTap_CardEntry -= onTap_CardEntry;
		if (openedSlot >= 0 && openedSlot < SelectedUserCards.Count && entry.Card != null)
		{
			// The slot's own card tapped again empties it.
			SelectedUserCards[openedSlot] = SelectedUserCards[openedSlot] == entry.Card ? null : entry.Card;
		}
		openedSlot = -1;
		Refresh();
	}

	void onTap_GadgetEntry(UIGadgetEntry entry)
	{
		EvolutionController.MaterialSelectionMenu.OnTap_GadgetEntry -= onTap_GadgetEntry;
		int gadgetIndex = openedSlot - SelectedUserCards.Count;
		if (gadgetIndex >= 0 && gadgetIndex < SelectedUserGadgets.Count && entry.Gadget != null)
		{
			SelectedUserGadgets[gadgetIndex] = SelectedUserGadgets[gadgetIndex] == entry.Gadget ? null : entry.Gadget;
		}
		openedSlot = -1;
		Refresh();
	}
}
