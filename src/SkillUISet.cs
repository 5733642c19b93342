/*
 * Builds one skill button per active skill of an entity and shows or hides the skill panel. Awake
 * starts both canvas groups hidden and non-interactive with their tweens reset. Initialize
 * instantiates the buttons, each replacing the placeholder at its index. SetActive fades the outer
 * panel in or out and opens or closes the inner skill set group with it. On deactivation, a
 * coroutine disables the GameObject after the reverse tween, and a later activation cancels that
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillUISet : MonoBehaviour
{
    public SkillUIController SkillUIControllerPrefab;
    public Transform Holder;
    public UITweener VisibilityTweener;
    public UITweener SkillSetVisibilityTweener;
    public CanvasGroup CanvasGroup;
    public CanvasGroup SkillSetCanvasGroup;
    public Transform SkillHolder;

    public List<GameObject> DummyEntries = new List<GameObject>();
    public List<SkillUIController> SkillUIControllers = new List<SkillUIController>();
    public bool IsActive { get; private set; }

    private void Awake()
    {
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
        VisibilityTweener.ResetToBeginning();

        SkillSetCanvasGroup.blocksRaycasts = false;
        SkillSetCanvasGroup.interactable = false;
        SkillSetVisibilityTweener.ResetToBeginning();

        IsActive = false;
    }

    private void CreateSkillButton(EntityController entityController, int skillIndex)
    {
        // There may be fewer placeholders than skills, so a placeholder is hidden only if one
        // exists at this index.
        if (DummyEntries.Count > skillIndex) {
            DummyEntries[skillIndex].SetActive(false);
        }

        var holder = Holder;
        var obj = Instantiate(SkillUIControllerPrefab.gameObject);
        obj.transform.SetParent(holder, false);
        // Skill i is placed at sibling position i. For example, skill 0 goes first, ahead of the
        // hidden placeholders.
        obj.transform.SetSiblingIndex(skillIndex);

        var skillController = obj.GetComponent<SkillUIController>();
        skillController.Initialize(entityController, skillIndex);
        SkillUIControllers.Add(skillController);
    }

    /// <summary>
    /// One button is made per entry in ActiveSkillList. Each call appends to SkillUIControllers,
    /// and nothing is removed here.
    /// </summary>
    public void Initialize(EntityController entityController)
    {
        var skillController = entityController.SkillController;
        for (int i = 0; i < skillController.ActiveSkillList.Count; ++i) {
            this.CreateSkillButton(entityController, i);
        }
    }

    public void SetActive(bool active)
    {
        // Setting the current state again is a no-op, so tweens are not replayed.
        if (IsActive == active)
            return;

        if (active) {
            // Cancels a pending Deactivate_IE so that it cannot disable the object after it is
            // shown again.
            StopAllCoroutines();
            gameObject.SetActive(true);

            CanvasGroup.interactable = true;
            CanvasGroup.blocksRaycasts = true;
            VisibilityTweener.PlayForward();

            this.OnPress_SkillSetButton();
        } else {
            // Input is cut immediately, while the fade-out still plays.
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;

            StartCoroutine(Deactivate_IE());

            this.OnRelease_SkillSetButton();
        }

        // IsActive is updated last, after the tween and coroutine calls.
        IsActive = active;
    }

    public void OnPress_SkillSetButton()
    {
        SkillSetCanvasGroup.blocksRaycasts = true;
        SkillSetCanvasGroup.interactable = true;

        SkillSetVisibilityTweener.PlayForward();
    }

    public void OnRelease_SkillSetButton()
    {
        SkillSetCanvasGroup.blocksRaycasts = false;
        SkillSetCanvasGroup.interactable = false;

        SkillSetVisibilityTweener.PlayReverse();
    }

    private IEnumerator Deactivate_IE()
    {
        VisibilityTweener.PlayReverse();
        // Waits the outer tween's duration, then disables the object.
        yield return new WaitForSeconds(VisibilityTweener.duration);
        gameObject.SetActive(false);
    }
}
