/*
 * Sends a card or gadget combine request and applies the response to the local user data. DoAPI
 * builds a hashtable of material IDs, stone counts and the base ID, keeps the consumed card and
 * gadget IDs in fields, and starts the request. OnApiSuccess then records the success type, stores
 * the updated base, merges stones and items, and removes the consumed materials using those saved
 * IDs.
 */
using System.Collections;
using System.Collections.Generic;
using Models;

public class MainUI_Combine_APIController : APIMonoBehaviour
{
    public bool Succeeded { get; private set; }

    /// <summary>
    /// Reset to 0 on each call, a value that matches no CombineSuccessTypes member until a response
    /// sets it.
    /// </summary>
    private int successType = 0;
    public MainUI_CombineController.CombineSuccessTypes SuccessType { get { return (MainUI_CombineController.CombineSuccessTypes)successType; } }

    /// <summary>
    /// Saved by DoAPI because the response handler needs it to choose which model type to parse the
    /// result into.
    /// </summary>
    private ApiConstants.ObjectTypes combineType;

    private List<int> userCardIDs = new List<int>();
    private List<int> userGadgetIDs = new List<int>();



    public UnityEngine.Coroutine DoAPI(IUserObject baseObject, List<UICardEntry> selectedCards, List<UIGadgetEntry> selectedGadgets, List<UIStoneEntry> selectedStones)
    {
        Succeeded = false;
        successType = 0;
        userCardIDs.Clear();
        userGadgetIDs.Clear();


        // API Parameters
        System.Collections.Hashtable input = new System.Collections.Hashtable();
        // Each material key is added only when its list is non-empty, so an all-stone combine
        // sends no card or gadget key.
        if (selectedCards.Count > 0)
        {
            for (int i = 0; i < selectedCards.Count; ++i)
            {
                userCardIDs.Add(selectedCards[i].Card.id);
            }

            input.Add("material_card", userCardIDs.ToArray());
        }

        if (selectedGadgets.Count > 0)
        {
            for (int i = 0; i < selectedGadgets.Count; ++i)
            {
                userGadgetIDs.Add(selectedGadgets[i].Gadget.id);
            }

            input.Add("material_gadget", userGadgetIDs.ToArray());
        }

        if (selectedStones.Count > 0)
        {
            // Stones are sent as an array of tables, one per entry, each holding the stone's id
            // and its chosen count.
            List<System.Collections.Hashtable> stones = new List<System.Collections.Hashtable>();
            for (int i = 0; i < selectedStones.Count; ++i)
            {
                System.Collections.Hashtable stoneTable = new System.Collections.Hashtable();
                stoneTable.Add("id", selectedStones[i].Stone.stone_id);
                stoneTable.Add("num", selectedStones[i].SelectedCount);
                stones.Add(stoneTable);
            }

            input.Add("material_stone", stones.ToArray());
        }


        if (baseObject.ObjectType == ApiConstants.ObjectTypes.Card)
        {
            input.Add("base_card_id", baseObject.id);
            combineType = ApiConstants.ObjectTypes.Card;
            return DoAPI("card/combine", input, true);
        }
        else if (baseObject.ObjectType == ApiConstants.ObjectTypes.Gadget)
        {
            input.Add("base_gadget_id", baseObject.id);
            combineType = ApiConstants.ObjectTypes.Gadget;
            return DoAPI("gadget/combine", input, true);
        }

        // Any other base type sends no request and returns null.
        return null;
    }



    protected override void OnApiSuccess(System.Collections.Hashtable data)
    {
        base.OnApiSuccess(data);

        Succeeded = true;

        if (!data.ContainsKey("type"))
        {
            DoError_APISuccessWithParsingError();
            return;
        }
        else
        {
            // Unboxed as long first because in C# a boxed long cannot be unboxed straight to int,
            // so a direct int cast would throw.
            successType = (int)(long)data["type"];
        }

        if (!data.ContainsKey("result"))
        {
            DoError_APISuccessWithParsingError();
            return;
        }

        System.Collections.Hashtable resultTable = data["result"] as System.Collections.Hashtable;
        if (combineType == ApiConstants.ObjectTypes.Card)
        {
            UserCard newCard = new UserCard();
            newCard.LoadData(resultTable);
            WebModelData.GetInstance.UserInfos.RefreshUserCard(newCard);
        }
        else if (combineType == ApiConstants.ObjectTypes.Gadget)
        {
            UserGadget newGadget = new UserGadget();
            newGadget.LoadData(resultTable);
            WebModelData.GetInstance.UserInfos.RefreshUserGadget(newGadget);
        }

        // Stones and items are merged from the whole response, not from the result table.
        WebModelData.GetInstance.UserInfos.MergeStonesFromHashtable(data);
        WebModelData.GetInstance.UserInfos.MergeItemsFromHashtable(data);

        // Remove cards
        for (int i = 0; i < userCardIDs.Count; ++i)
        {
            // Consumed materials are removed locally using the IDs saved in DoAPI, and the lists
            // are then cleared so a later response cannot remove them a second time.
            WebModelData.GetInstance.UserInfos.RemoveUserCard(userCardIDs[i]);
        }

        // Remove gadgets
        for (int i = 0; i < userGadgetIDs.Count; ++i)
        {
            WebModelData.GetInstance.UserInfos.RemoveUserGadget(userGadgetIDs[i]);
        }

        userCardIDs.Clear();
        userGadgetIDs.Clear();

        MainUI_UserInfoController.Refresh();
    }
}
