/*
 * Generic yes/no dialog. The shorter OpenDialog overloads fill in the localized default title and
 * button texts and pass forceInFront as false. The full overload sets the texts, stores both
 * callbacks, resets LastResult and opens. A tap records the result, closes the dialog, which
 * clears the stored callbacks, and then invokes the callback captured before closing. Escape
 * counts as NO.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogYESNOController : ADialog
{
    [SerializeField]
    public Text Title;
    [SerializeField]
    public Text Content;

    [SerializeField]
    public Button YESButton;
    [SerializeField]
    public Button NOButton;

    [SerializeField]
    public Text YESButtonText;
    [SerializeField]
    public Text NOButtonText;

    public enum Results { None, YES, NO }

    /// <summary>
    /// None after each open until a button is tapped; it keeps its value after Close for callers to
    /// read.
    /// </summary>
    public Results LastResult
    {
        get;
        private set;
    }

    private Action OnTapYES;
    private Action OnTapNO;

    public void OpenDialog(string content, Action onTapYES, Action onTapNO)
    {
        OpenDialog(content, Localization.Get("Generic_Button_YES"), Localization.Get("Generic_Button_NO"), onTapYES, onTapNO);
    }

    public void OpenDialog(string content, string buttonYESText, string buttonNOText, Action onTapYES, Action onTapNO)
    {
        OpenDialog(Localization.Get("Generic_Dialog_Title"), content, buttonYESText, buttonNOText, onTapYES, onTapNO, false);
    }

    public void OpenDialog(string title, string content, string buttonYESText, string buttonNOText, Action onTapYES, Action onTapNO)
    {
        OpenDialog(title, content, buttonYESText, buttonNOText, onTapYES, onTapNO, false);
    }

    public void OpenDialog(string title, string content, string buttonYESText, string buttonNOText, Action onTapYES, Action onTapNO, bool forceInFront)
    {
        LastResult = Results.None;
        Title.text = title;
        Content.text = content;

        // Button labels are optional; a null one is skipped.
        if (YESButtonText != null)
            YESButtonText.text = buttonYESText;

        if (NOButtonText != null)
            NOButtonText.text = buttonNOText;

        OnTapYES = onTapYES;
        OnTapNO = onTapNO;
        Open(forceInFront);
    }
    
    public override void Close()
    {
        base.Close();
        OnTapYES = null;
        OnTapNO = null;
    }

    public void OnTap_YES()
    {
        LastResult = Results.YES;

        // Close runs before the callback, so a callback that opens this dialog again keeps its
        // new callbacks.
        Action onTapYES = OnTapYES;
        Close();

        if (onTapYES != null)
            onTapYES();
    }

    public void OnTap_NO()
    {
        LastResult = Results.NO;

        // Same order as OnTap_YES: capture the callback, close, then invoke it.
        Action onTapNO = OnTapNO;
        Close();

        if (onTapNO != null)
            onTapNO();
    }

    public override void OnEscape()
    {
        OnTap_NO();
    }
}
