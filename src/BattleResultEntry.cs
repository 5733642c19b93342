/*
 * Shows one reward row with a reveal animation. The UIGenericEntry is created from a prefab under
 * EntryHolder once, and Initialize fills it from reward info while keeping it hidden. PlayAnim
 * restarts the Animator's display state, reveals the entry and plays a sound. IsPlaying stays true
 * until the state's normalized time reaches 1, and SkipAnimation jumps straight there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BattleResultEntry : MonoBehaviour {

	public UIGenericEntry GenericEntryPrefab;
    public Transform EntryHolder;

    Animator animator;
    UIGenericEntry GenericEntry;

    const string AnimationStateName = "ResultEntry_Display";
    int animationStateID = -1;

    public bool IsPlaying { get; private set; }

	void Awake()
	{
        generateEntry();
	}

    /// <summary>
    /// Runs its body only while GenericEntry is null, so it is safe to call from both Awake and
    /// Initialize in either order.
    /// </summary>
    void generateEntry()
    {
        if (GenericEntry == null) {
            animator = GetComponent<Animator>();

            animationStateID = Animator.StringToHash(AnimationStateName);

            var obj = Instantiate(GenericEntryPrefab.gameObject);
            obj.transform.SetParent(EntryHolder, false);
            obj.GetComponent<RectTransform>().Stretch();
            GenericEntry = obj.GetComponent<UIGenericEntry>();
        }
    }

    public void Initialize(Models.IRewardInfo info)
    {
        this.generateEntry();
        GenericEntry.Initialize(info);

        GenericEntry.gameObject.SetActive(false);
    }

    public Coroutine PlayAnim()
    {
        return StartCoroutine(PlayAnim_IE());
    }

    public void SkipAnimation()
    {
        // Normalized time 1 is the end of the state, so a running PlayAnim_IE loop sees >= 1 on a
        // later frame and clears IsPlaying.
        animator.Play(animationStateID, 0, 1);
    }

    IEnumerator PlayAnim_IE()
    {
        IsPlaying = true;

        animator.Play(animationStateID, 0, 0f);
        // Evaluating the Animator at zero delta applies the restarted state now, so the loop below
        // reads it rather than the state from before Play.
        animator.Update(0f);
        GenericEntry.gameObject.SetActive(true);
        SoundManager.PlayCommonSE(Constants.UISEType.GetItem);

        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
            yield return null;
        }

        IsPlaying = false;
    }
}
