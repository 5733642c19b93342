/*
 * Plays a two-stage draw animation for a list of drawn objects and shows a details view for each
 * one. PlayAnimation starts PlayAnim_IE, which loads both animation prefabs through LoadGacha_IE
 * and caches their Animators by path in animatorForPaths. It then plays START, and an optional
 * pattern state, on the main animator. After that it plays one rarity state per object on the
 * middle animator and hands control to the subclass to open and watch the details view.
 * WaitForAnimEnd lets a mouse click jump a state to its end. Subclasses supply the prefab paths
 * and state names, and DrawLots gives them a weighted random key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Constants;
using System;

public abstract class AGachaAnimation : MonoBehaviour{

    /// <summary>
    /// True from the first step of PlayAnim_IE until its last. PlayAnimation checks it, so a second
    /// call during a run returns null instead of starting another run.
    /// </summary>
    public bool IsPlaying { get; private set; }

    private const string START = "START";
    private const string BG = "BG"; 

    public Transform Holder;
    /// <summary>
    /// Animator of each instantiated prefab, keyed by asset path. It is kept across runs, so a
    /// prefab is loaded again only when its entry is missing or its object was destroyed.
    /// </summary>
    private Dictionary<string, Animator> animatorForPaths = new Dictionary<string, Animator>();

    protected abstract string GachaObjectPath { get; }

    protected abstract string MiddleGachaObjectPath { get;  }
    
    void Start()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// objectCount is the number of rarity/details rounds, and hasPatternAnim makes START
    /// unskippable and adds a pattern state after it. The object is activated first because Unity
    /// cannot start a coroutine on an inactive GameObject.
    /// </summary>
    protected UnityEngine.Coroutine PlayAnimation(int objectCount, bool hasPatternAnim) {
        if (!this.IsPlaying) {
            this.gameObject.SetActive(true);
            return base.StartCoroutine(this.PlayAnim_IE(objectCount, hasPatternAnim));
        }
        return null;
    }

    /// <summary>
    /// Does nothing for an empty path or when a live Animator is already cached. A null value under
    /// an existing key, which also covers a destroyed Unity object, is overwritten with the
    /// indexer, because Add would throw on the duplicate key. The instance is parented without
    /// keeping its world position, stretched to Holder and left inactive until played, and the
    /// loading icon shows only while the asset loads.
    /// </summary>
    private IEnumerator LoadGacha_IE(string path) {
        if (!string.IsNullOrEmpty(path)) {
            Animator animator = null;
            var success = this.animatorForPaths.TryGetValue(path, out animator);
            if (!success || animator == null) {
                DialogManager.OpenDialog_LoadingIcon();
                var operation = AssetLoader.LoadAssetAsync<GameObject>(path);
                yield return operation;
                var gachaObjPrefab = operation.GetAsset<GameObject>();
                var gachaObj = Instantiate<GameObject>(gachaObjPrefab);
                gachaObj.transform.SetParent(this.Holder, false);
                gachaObj.GetComponent<RectTransform>().Stretch();
                gachaObj.gameObject.SetActive(false);
                var anim = gachaObj.GetComponent<Animator>();
                if (!success) {
                    this.animatorForPaths.Add(path, anim);
                } else {
                    this.animatorForPaths[path] = anim;
                }
                DialogManager.CloseDialog_LoadingIcon();
            }
        }
    }

    /// <summary>
    /// Waits on layer 0 in two phases: first until the state becomes current, then until its
    /// normalizedTime reaches 1. When skipping is allowed, a click in either phase plays the state
    /// at normalized time 1 so it shows its last frame. One more frame is then yielded so that jump
    /// is applied before the caller goes on.
    /// </summary>
    private IEnumerator WaitForAnimEnd(Animator animator, string stateName, bool allowSkip) {
        var skipped = false;
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName)) {
            if (allowSkip && Input.GetMouseButtonDown(0)) {
                skipped = true;
                break;
            }
            yield return null;
        }
        if (!skipped) {
            while (animator.GetCurrentAnimatorStateInfo(0).IsName(stateName) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
                if (allowSkip && Input.GetMouseButtonDown(0)) {
                    skipped = true;
                    break;
                }
                yield return null;
            }
        }
        if (skipped) {
            animator.Play(stateName, 0, 1);
            yield return null;
        }
    }

    /// <summary>
    /// Input is locked for the whole run and unlocked only while a details view is open and at the
    /// very end.
    /// </summary>
    private IEnumerator PlayAnim_IE(int objectCount, bool hasPatternAnim) {
        this.IsPlaying = true;
        MonoSingleton<InputLocker>.GetInstance.Lock();
        Animator gachaAnimator = null;
        var successForGacha = this.animatorForPaths.TryGetValue(this.GachaObjectPath, out gachaAnimator);
        // The cache is read again after loading so the newly created Animator is picked up.
        if (!successForGacha || gachaAnimator == null) {
            yield return StartCoroutine(this.LoadGacha_IE(this.GachaObjectPath));
            successForGacha = this.animatorForPaths.TryGetValue(this.GachaObjectPath, out gachaAnimator);
        }

        Animator middleAnimator = null;
        var successForMiddleGacha = this.animatorForPaths.TryGetValue(this.MiddleGachaObjectPath, out middleAnimator);
        if (!successForMiddleGacha || middleAnimator == null) {
            yield return StartCoroutine(this.LoadGacha_IE(this.MiddleGachaObjectPath));
            successForMiddleGacha = this.animatorForPaths.TryGetValue(this.MiddleGachaObjectPath, out middleAnimator);
        }

        // If a prefab gave no Animator, that stage is skipped and the run continues.
        if (gachaAnimator != null) {
            gachaAnimator.gameObject.SetActive(true);
            gachaAnimator.Play(START);
            var allowStartSkip = !hasPatternAnim;
            yield return StartCoroutine(this.WaitForAnimEnd(gachaAnimator, START, allowStartSkip));
            // With a pattern, START cannot be skipped. The run then waits for a mouse release
            // before playing the pattern, which can be skipped.
            if (hasPatternAnim) {
                while (!Input.GetMouseButtonUp(0)) {
                    yield return null;
                }
                var patternAnimName = this.GetPatternAnimationName();
                gachaAnimator.Play(patternAnimName, 0, 0);
                yield return StartCoroutine(this.WaitForAnimEnd(gachaAnimator, patternAnimName, true));
            }
        }

        if (middleAnimator != null) {
            // One round per object: the main animator shows BG behind the rarity state, then both
            // are hidden when the details open.
            for (int i = 0; i < objectCount; i++) {
                if (gachaAnimator != null) {
                    gachaAnimator.gameObject.SetActive(true);
                    gachaAnimator.Play(BG);
                }

                var rarityAnimName = this.GetRarityAnimationName(i);
                middleAnimator.gameObject.SetActive(true);
                middleAnimator.Play(rarityAnimName, 0, 0);
                yield return null;
                yield return StartCoroutine(this.WaitForAnimEnd(middleAnimator, rarityAnimName, true));
                if (gachaAnimator != null) {
                    gachaAnimator.gameObject.SetActive(false);
                }
                this.OpenDetailsOfObjectIndex(i);
                middleAnimator.gameObject.SetActive(false);
                // Input is released so the player can use and close the details view. The loop
                // polls the subclass until it reports the view closed, then locks input again for
                // the next round.
                MonoSingleton<InputLocker>.GetInstance.Unlock();
                while (this.IsDetailsOpen()) {
                    yield return null;
                }
                MonoSingleton<InputLocker>.GetInstance.Lock();

            }
            middleAnimator.gameObject.SetActive(false);
        }

        MonoSingleton<InputLocker>.GetInstance.Unlock();
        this.IsPlaying = false;
    }

    protected abstract string GetPatternAnimationName();
    protected abstract string GetRarityAnimationName(int objectIndex);
    protected abstract void OpenDetailsOfObjectIndex(int objectIndex);
    protected abstract bool IsDetailsOpen();

    /// <summary>
    /// Picks one key of RateDict with probability weight/total, working on a copy of the
    /// dictionary. roll lies in 1..sum because the int overload of Random.Range excludes its max.
    /// Keys are checked in shuffled order, and each weight below the roll is subtracted from it.
    /// For example, weights {0:70, 1:30} checked as 1 then 0 with roll 50: 30 &lt; 50 so roll
    /// becomes 20, then 70 &gt;= 20 picks key 0. The shuffle leaves each key's chance unchanged, a
    /// weight of 0 is never picked, and an empty dictionary returns 0.
    /// </summary>
    protected int DrawLots(Models.MasterData_GachaEffect findData) {
        Dictionary<int, int> rates = new Dictionary<int, int>(findData.RateDict); 
        int[] keys = new int[rates.Keys.Count];
        rates.Keys.CopyTo(keys, 0);
        List<int> values = new List<int>(rates.Values);
        int find = 0;

        // randomize evaluation order
        int[] orderedKeys = keys.OrderBy(i => Guid.NewGuid()).ToArray();  
        int roll = (UnityEngine.Random.Range(0, Enumerable.Sum(values)) + 1);
        for(int i = 0; i < orderedKeys.Length; ++i)
        {
            if(rates[orderedKeys[i]] >= roll)
            {
                find = orderedKeys[i];
                break;
            }
            roll -= rates[orderedKeys[i]];
        }
        return find;
    }
}
