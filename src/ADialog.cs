/*
 * Base behaviour for UI dialogs shown and hidden through a tweener. Open shows the object,
 * activates an optional DialogContainer once, enables interaction and plays the tweener forward,
 * optionally jumping straight to its end or moving to a dialog sorting layer. Close starts a
 * coroutine that reverses the tweener, blocks interaction and fires close listeners. It then waits
 * the tweener's duration in unscaled time, or jumps to the start if the last Open skipped its
 * transition, before hiding the object and deactivating the container. Enabling and disabling the
 * object adds it to and removes it from DialogManager.OpenedDialogs.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class ADialog : MonoBehaviour
{
    // ADialog Object Field ***
    public DialogContainer DialogContainer;
    /// <summary>
    /// Pairs Activate with Deactivate: repeated Open calls activate the container only once, and
    /// only a close that follows an activation deactivates it.
    /// </summary>
    private bool _activatedContainer;

    public bool IsOpen { get; private set; }

    public bool IsClosing { get; private set; }

    /// <summary>
    /// Subscribers live in a private delegate behind the public event so OnDestroy can drop them
    /// all at once.
    /// </summary>
    private event Action _OnOpen;
    public event Action OnOpen
    {
        add { _OnOpen += value; }
        remove { _OnOpen -= value; }
    }

    private event Action _OnClose;
    public event Action OnClose
    {
        add { _OnClose += value; }
        remove { _OnClose -= value; }
    }

    public UITweener DisplayTweener;

    private Canvas Canvas;
    private GraphicRaycaster Raycaster;
    private CanvasGroup CanvasGroup;

    /// <summary>
    /// Kept from the last Open so the closing coroutine matches it: a dialog opened without a
    /// transition also closes instantly.
    /// </summary>
    private bool SkipTransition;

    protected virtual void Awake()
    {
        this.CanvasGroup = this.GetComponent<CanvasGroup>();
        
        // Unless IsOpen is already set, the tweener is rewound to its start and the object hidden,
        // so dialogs begin closed.
        if (this.IsOpen == false)
        {
            this.DisplayTweener.ResetToBeginning();
            this.gameObject.SetActive(false);
            this.IsOpen = false;
        }
    }

    protected virtual void OnDestroy()
    {
        _OnOpen = null;
        _OnClose = null;
    }

    protected virtual void OnEnable()
    {
        DialogManager.OpenedDialogs.Add(this);
    }

    protected virtual void OnDisable()
    {
        if (DialogManager.OpenedDialogs.Contains(this))
        {
            DialogManager.OpenedDialogs.Remove(this);
        }
    }

    public virtual void Open()
    {
        this.Open(false, false);
    }

    public virtual void Open(bool forceInFront)
    {
        this.Open(forceInFront, false);
    }

    public virtual void Open(bool forceInFront, bool skipTransition)
    {
        // Reopening during a close stops the pending close coroutine, which would otherwise hide
        // the object just shown; StopAllCoroutines also stops any other coroutine running on this
        // behaviour.
        if (this.IsClosing)
        {
            this.StopAllCoroutines();
            this.IsClosing = false;
        }

        // Listeners run before the object is activated.
        if (_OnOpen != null) _OnOpen(); // Trigger Open event.

        this.gameObject.SetActive(true);

        if (DialogContainer != null && _activatedContainer == false)
        {
            DialogContainer.Activate();
            _activatedContainer = true;
        }

        this.IsOpen = true;

        if (this.CanvasGroup != null)
        {
            this.CanvasGroup.interactable = true;
        }

        SkipTransition = skipTransition;

        this.DisplayTweener.PlayForward();

        // Sets the factor to 1 and samples the end state so the dialog appears fully shown in the
        // same frame.
        if (skipTransition == true)
        {
            this.DisplayTweener.tweenFactor = 1f;
            this.DisplayTweener.Sample(1f, true);
        }

        // Canvas and raycaster are added only on a forced-in-front open and then kept, so later
        // normal opens move them back to the UI layer.
        if (forceInFront == true && this.Canvas == null)
        {
            this.Canvas = this.gameObject.AddMissingComponent<Canvas>();
        }

        if (forceInFront == true && this.Raycaster == null)
        {
            this.Raycaster = this.gameObject.AddMissingComponent<GraphicRaycaster>();
        }

        if (this.Canvas != null)
        {
            this.Canvas.SetCanvasLayer(forceInFront ? CanvasExtensions.SortingLayerTypes.Dialog : CanvasExtensions.SortingLayerTypes.UI);
        }
    }

    public virtual void Close()
    {
        if (this.IsOpen == true && this.IsClosing == false)
        {
            this.StartCoroutine(Close_IE());
        }
    }

    private IEnumerator Close_IE()
    {
        this.IsClosing = true;

        this.DisplayTweener.PlayReverse();

        if (CanvasGroup != null)
        {
            CanvasGroup.interactable = false;
        }

        if (_OnClose != null) _OnClose(); // Trigger Close event.

        // With a 0.3 s duration and 0.1 s frames, the loop yields about three frames; unscaled
        // time keeps it counting while Time.timeScale is 0.
        if (SkipTransition == true)
        {
            DisplayTweener.tweenFactor = 0f;
            DisplayTweener.Sample(0f, true);
        }
        else
        {
            float timer = 0f;
            while (timer < this.DisplayTweener.duration)
            {
                timer = timer + Time.unscaledDeltaTime;
                yield return null;
            }
        }

        // IsOpen stays true until here, so Close calls made during the fade are ignored through
        // IsClosing.
        this.gameObject.SetActive(false);
        this.IsOpen = false;
        this.IsClosing = false;

        if (DialogContainer != null && _activatedContainer == true)
        {
            DialogContainer.Deactivate();
            _activatedContainer = false;
        }
    }

    /// <summary>
    /// By default every dialog answers escape and closes; subclasses override both members to
    /// change this.
    /// </summary>
    public virtual bool IsEscapable { get { return true; } }

    public virtual void OnEscape()
    {
        this.Close();
    }
}
