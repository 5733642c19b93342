/*
 * YES/NO dialog variant that fills two extra texts, a bottom line and a link label, from
 * localization for either a terms agreement or an underage shop confirmation. Title, message,
 * button labels and callbacks then go to the inherited OpenDialog. The link button opens the
 * terms-of-service URL.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogAgreementController : DialogYESNOController
{
    public Text BottomText;

    public Text LinkText;

    public void Open_Agreement(Action onTapYES, Action onTapNO)
    {
        var title = Localization.Get("Dialog_Agreement_Title");
        var message = Localization.Get("Dialog_Agreement_Content_1");
        // BottomText and LinkText belong only to this subclass, so they are set here while the
        // shared fields go through OpenDialog.
        BottomText.text = Localization.Get("Dialog_Agreement_Content_2");
        LinkText.text = Localization.Get("Dialog_Agreement_ContractButton");
        var textYes = Localization.Get("Dialog_Agreement_ButtonYES");
        var textNo = Localization.Get("Dialog_Agreement_ButtonNO");

        OpenDialog(title, message, textYes, textNo, onTapYES, onTapNO);
    }

    public void Open_ShopUnderageConfirmation(Action onTapYES, Action onTapNO)
    {
        var title = Localization.Get("Dialog_ShopUnderage_Title");
        var message = Localization.Get("Dialog_ShopUnderage_Content_1");
        BottomText.text = Localization.Get("Dialog_ShopUnderage_Content_2");
        LinkText.text = Localization.Get("Dialog_ShopUnderage_ContractButton");
        var textYes = Localization.Get("Dialog_ShopUnderage_ButtonYES");
        var textNo = Localization.Get("Dialog_ShopUnderage_ButtonNO");

        OpenDialog(title, message, textYes, textNo, onTapYES, onTapNO);
    }

    public void OnTap_AgreementButton()
    {
        // Opens the terms-of-service URL whichever Open variant was used.
        Application.OpenURL(GameConfig.URLs.URL_TERMS_OF_SERVICE);
    }
}
