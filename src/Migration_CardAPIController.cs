/*
 * Post-migration step that requests the server's card list and records each known card id as
 * obtained and not new in PlayerPrefs. IsSuccess is cleared on launch and set only in the success
 * callback.
 */
using System.Collections;
using UnityEngine;

public class Migration_CardAPIController : APIMonoBehaviour
{
	public bool IsSuccess { get; private set; }

	public Coroutine LaunchAPI()
	{
		IsSuccess = false;
		return DoAPI("card/list", null);
    }

    protected override void OnApiSuccess(Hashtable data)
    {
		base.OnApiSuccess(data);
        IsSuccess = true;
        if (data.ContainsKey("card"))
        {
            ArrayList cards = data["card"] as ArrayList;
            for (int i = 0 ; i < cards.Count ; ++i)
            {
                // A boxed value must be unboxed to its exact type, so each id is unboxed as long
                // and then narrowed to int.
                int cardID = (int)(long)cards[i];
                var masterCard = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(cardID);
                // Ids with no master card are skipped.
                if (masterCard != null)
                {
                    PlayerPrefsHelper.SetCardObtained(masterCard);
                    PlayerPrefsHelper.SetCardNotNew(masterCard); // Force remove the "new" toggle on all obtained cards
                }
            }
        }
    }
}
