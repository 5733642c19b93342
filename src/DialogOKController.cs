/*
 * Shows the given content under a localized generic title; Escape acts as OK, and forceInFront is
 * passed to the base Open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message with a single OK button whose callback runs once per open.
/// </summary>
public class DialogOKController : ADialog
{
    [SerializeField]
    public Text Title;
    [SerializeField]
    public Text Content;
    [SerializeField]
    public Button OKButton;

    private Action OnTapOK;

    public void OpenDialog(string content, Action onTapOK, bool forceInFront)
    {
        Title.text = Localization.Get("Generic_Dialog_Title");
        Content.text = content;
        OnTapOK = onTapOK;

        Open(forceInFront);
    }

    public void OnTap_OK()
    {
        // The field is cleared before the callback runs, so a callback that reopens this dialog
        // keeps the new callback it set.
        Action onTapOK = OnTapOK;
        OnTapOK = null;
        Close();
        if (onTapOK != null)
            onTapOK();
    }

    public override void OnEscape()
    {
        OnTap_OK();
    }
}
