using System.Collections;
using System.Collections.Generic;
using Models;

/// <summary>
/// Sends card/evolution or gadget/evolution and, on success, applies the result to the local user
/// data: the base becomes the route's result, the materials leave, the currency is the server's.
/// </summary>
public class MainUI_Evolution_APIController : APIMonoBehaviour
{
	public bool Succeeded { get; private set; }

	private ApiConstants.ObjectTypes evolutionType;
	private List<int> userCardIDs = new List<int>();
	private List<int> userGadgetIDs = new List<int>();

	/// <summary>
	/// {base_card_id | base_gadget_id, evolution_id, material_card: [id...], material_gadget: [id...]}
	/// (empty groups left out) -> {result, item}. Returns null without calling the server when the
	/// base is neither card nor gadget.
	/// </summary>
	public UnityEngine.Coroutine DoAPI(IUserObject baseObject, IMasterData_ObjectEvolution evolution, List<UserCard> selectedCards, List<UserGadget> selectedGadgets)
	{
		Succeeded = false;
		userCardIDs.Clear();
		userGadgetIDs.Clear();
		Hashtable input = new Hashtable();
		input.Add("evolution_id", evolution.evolution_id);
		foreach (UserCard card in selectedCards)
		{
			if (card != null)
			{
				userCardIDs.Add(card.id);
			}
		}
		foreach (UserGadget gadget in selectedGadgets)
		{
			if (gadget != null)
			{
				userGadgetIDs.Add(gadget.id);
			}
		}
		if (userCardIDs.Count > 0)
		{
			input.Add("material_card", userCardIDs.ToArray());
		}
		if (userGadgetIDs.Count > 0)
		{
			input.Add("material_gadget", userGadgetIDs.ToArray());
		}

		evolutionType = baseObject.ObjectType;
		if (baseObject.ObjectType == ApiConstants.ObjectTypes.Card)
		{
			input.Add("base_card_id", baseObject.id);
			return DoAPI("card/evolution", input, true);
		}
		else if (baseObject.ObjectType == ApiConstants.ObjectTypes.Gadget)
		{
			input.Add("base_gadget_id", baseObject.id);
			return DoAPI("gadget/evolution", input, true);
		}
		return null;
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);
		Hashtable resultTable = data["result"] as Hashtable;
		if (resultTable == null)
		{
			DoError_APISuccessWithParsingError();
			return;
		}

		UserInfos infos = WebModelData.GetInstance.UserInfos;
		if (evolutionType == ApiConstants.ObjectTypes.Card)
		{
			UserCard newCard = new UserCard();
			newCard.LoadData(resultTable);
			infos.RefreshUserCard(newCard);
		}
		else if (evolutionType == ApiConstants.ObjectTypes.Gadget)
		{
			UserGadget newGadget = new UserGadget();
			newGadget.LoadData(resultTable);
			infos.RefreshUserGadget(newGadget);
		}
		infos.MergeItemsFromHashtable(data);
		foreach (int id in userCardIDs)
		{
			infos.RemoveUserCard(id);
		}
		foreach (int id in userGadgetIDs)
		{
			infos.RemoveUserGadget(id);
		}
		userCardIDs.Clear();
		userGadgetIDs.Clear();

		MainUI_UserInfoController.Refresh();
		Succeeded = true;
	}
}
