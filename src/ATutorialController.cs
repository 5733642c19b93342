/*
 * Runs one tutorial as a coroutine on this component. Start calls TryStartProcess, which waits
 * until the world manager reports ready. It then runs the subclass's DoTutorial_IE between
 * activating and deactivating the tutorial UI, but only if the tutorial manager is not finished
 * and ShouldStartTutorial returns true. Otherwise the component disables itself. The dialog and
 * tap helpers wrap UI coroutines and keep IsDisplayingTutorial true while they run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ATutorialController : MonoBehaviour
{
    #region properties

    public bool IsDisplayingTutorial { get; private set; }

    #endregion

    #region message

    void Start()
    {
        TryStartProcess();
    }

    #endregion

    #region method

    IEnumerator WaitLoading_IE()
    {
        while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
            yield return null;

        // The finished flag is read again after loading, and ShouldStartTutorial is asked only
        // now; if either check fails, the component is disabled instead of running the tutorial.
        if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished && this.ShouldStartTutorial())
            base.StartCoroutine(this.ExecuteTutorial_IE());
        else
            this.StopProcess();
    }

    public void TryStartProcess()
    {
        // When the manager is already finished, no coroutine starts and the component is left
        // enabled, since StopProcess is not reached on this path.
        if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
            base.StartCoroutine(this.WaitLoading_IE());
    }

    public void StopProcess()
    {
        // Only disables the component; Unity keeps coroutines already started on it running,
        // because they stop on deactivation or destruction, not on disable.
        base.enabled = false;
    }

    protected IEnumerator DisplayDialog_IE(List<TutorialDialog> dialogList)
    {
        // The flag is true only for the length of the UI coroutine; it stays true if this
        // coroutine is stopped part way.
        this.IsDisplayingTutorial = true;
        yield return SimpleSingleton<TutorialUIController>.GetInstance.DoExplanation(dialogList);
        this.IsDisplayingTutorial = false;
    }

    protected Coroutine DisplayDialogs(List<TutorialDialog> dialogList)
    {
        return base.StartCoroutine(this.DisplayDialog_IE(dialogList));
    }

    protected void DisplayDialog(TutorialDialog dialog)
    {
        SimpleSingleton<TutorialUIController>.GetInstance.DisplayDialog(dialog);
    }

    protected void HideDialog()
    {
        SimpleSingleton<TutorialUIController>.GetInstance.HideDialog();
    }

    protected virtual IEnumerator DisplayTap_IE(Transform targetTransform, TutorialDialog dialog)
    {
        this.IsDisplayingTutorial = true;

        // With a null target nothing is shown or awaited, and the coroutine ends in the same frame
        // with the flag back to false.
        if (targetTransform != null)
        {
            if (dialog != null)
            {
                this.DisplayDialog(dialog);
            }

            yield return SimpleSingleton<TutorialUIController>.GetInstance.DoWaitForTap(targetTransform);

            if (dialog != null)
            {
                this.HideDialog();
            }
        }

        this.IsDisplayingTutorial = false;
    }
    protected Coroutine DisplayTap(Transform targetTransform)
    {
        return base.StartCoroutine(this.DisplayTap_IE(targetTransform, null));
    }
    protected Coroutine DisplayTap(Transform targetTransform, TutorialDialog dialog)
    {
        return base.StartCoroutine(this.DisplayTap_IE(targetTransform, dialog));
    }

    IEnumerator ExecuteTutorial_IE()
    {
        SimpleSingleton<TutorialUIController>.GetInstance.Activate();

        yield return this.DoTutorial_IE();

        SimpleSingleton<TutorialUIController>.GetInstance.Deactivate();

        this.StopProcess();
    }

    protected abstract bool ShouldStartTutorial();
    protected abstract IEnumerator DoTutorial_IE();

    #endregion
}
