/*
 * Shows a pop-up for one card: Open loads the card's details and plays the show tween forward.
 * Confirm hands the held card to the OnConfirm listeners. Close plays the tween in reverse and
 * then hides the pop-up.
 */
using Models;
using System.Collections;
using UnityEngine;

public class MainUI_CardCombine_BaseConfirmation : MonoBehaviour
{
    public UITweener VisibilityTweener;
    public UICardEntry CardEntryPrefab;
    public RectTransform Holder;
    public UIObjectDetails CardDetails;

    private UserCard currentCard;

    public ObjectConfirmationEvent OnConfirm = new ObjectConfirmationEvent();

    public void Open(UserCard userCard)
    {
        initialize(userCard);
        VisibilityTweener.gameObject.SetActive(true);
        VisibilityTweener.PlayForward();
    }

    public void Reset()
    {
        VisibilityTweener.ResetToBeginning();
        VisibilityTweener.gameObject.SetActive(false);
    }

    private void initialize(UserCard userCard)
    {
        // The reference comparison skips re-initializing the details view when the same card is
        // opened again.
        if (currentCard != userCard)
        {
            currentCard = userCard;
            CardDetails.Initialize(currentCard);
        }
    }

    public void OnTap_Confirm()
    {
        if (currentCard != null && OnConfirm != null)
        {
            OnConfirm.Invoke(currentCard);
        }
    }

    public void OnTap_Close()
    {
        StartCoroutine(Close_IE());
    }

    private IEnumerator Close_IE()
    {
        VisibilityTweener.PlayReverse();
        // Waits for the tween's duration so the object is deactivated only after the reverse play
        // has finished.
        yield return new WaitForSeconds(VisibilityTweener.duration);
        VisibilityTweener.gameObject.SetActive(false);
    }
}
