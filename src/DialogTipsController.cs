/*
 * Dialog that shows a random tip from master data, changes it every five seconds, and shows a new
 * one on each mouse press. OpenTips runs the cycling coroutine on the DialogManager, so it keeps
 * going while this object is inactive. Close sets a stop flag that the loop reads only after its
 * current wait, and only then clears IsDisplayed.
 */
using Models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogTipsController : ADialog
{

    private const float TipsDisplayTime = 5f;
    [SerializeField]
    public Text Text;

    private bool interruptTips = false;

    public override bool IsEscapable
    {
        get { return false; }
    }
    public bool IsDisplayed
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();

        // The dialog starts hidden unless a tip loop is already running.
        if (!IsDisplayed)
            gameObject.SetActive(false);
    }

    public void OpenTips()
    {
        Open();

        // Repeated OpenTips calls while the loop runs start no second coroutine.
        if (!IsDisplayed)
        {
            IsDisplayed = true;
            DialogManager.GetInstance.StartCoroutine(TipsProcess_IE());
        }
    }

    public override void Close()
    {
        Stop();
        base.Close();
    }

    private IEnumerator TipsProcess_IE()
    {
        IsDisplayed = true;
        interruptTips = false;

        while (interruptTips == false)
        {
            displayNewTips();

            yield return new WaitForSeconds(TipsDisplayTime);
        }

        IsDisplayed = false;
    }

    private void displayNewTips()
    {
        // An empty or missing pick clears the text.
        MasterData_Tip selectedTips = WebModelData.GetInstance.MasterData.Tips.GetRandomTips();

        if (selectedTips != null)
            Text.text = selectedTips.text;
        else
            Text.text = string.Empty;
    }

    private void OnClick()
    {
        displayNewTips();
    }

    public void Stop()
    {
        interruptTips = true;
    }

    void LateUpdate()
    {
        if(Input.GetMouseButtonDown(0))
            OnClick();
    }
}
