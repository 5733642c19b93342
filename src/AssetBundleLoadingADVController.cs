/*
 * Runs a captioned slideshow of images while asset bundles download. LaunchAnim picks one of two
 * entry lists from the current tutorial step, shows the object and starts DoAnim_IE. For each
 * entry, the coroutine loads a texture and a localized caption, fades the image in and then the
 * text, and holds the frame for up to seven unscaled seconds or until OnTap_Next is called. It
 * then fades both out, except after the last entry. IsPlaying stays true from launch until the
 * coroutine ends, and the scene controller waits on it before leaving the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetBundleLoadingADVController : MonoBehaviour
{
    public UITweener ImageTweener;
    public UITweener TextTweener;
    public RawImage Image;
    public Text Text;

    /// <summary>
    /// Hold time per frame in seconds. DoAnim_IE counts it down with unscaled delta time, so
    /// changes to Time.timeScale do not lengthen or shorten it.
    /// </summary>
    const float delayBetweenFrames = 7f;
    /// <summary>
    /// Entries used for every tutorial step except Download_02.
    /// </summary>
    public static readonly List<ADVEntry> ADVEntries_01 = new List<ADVEntry>()
    {
        new ADVEntry() { IMGName = "ss00a01", LocText = "dl_adv_ss00a01" },
        new ADVEntry() { IMGName = "ss00a02", LocText = "dl_adv_ss00a02" },
        new ADVEntry() { IMGName = "ss00a03", LocText = "dl_adv_ss00a03" },
        new ADVEntry() { IMGName = "ss00a04", LocText = "dl_adv_ss00a04" },
        new ADVEntry() { IMGName = "ss00a05", LocText = "dl_adv_ss00a05" },
        new ADVEntry() { IMGName = "ss00a06", LocText = "dl_adv_ss00a06" },
        new ADVEntry() { IMGName = "ss00a07", LocText = "dl_adv_ss00a07" },
        new ADVEntry() { IMGName = "ss00a08", LocText = "dl_adv_ss00a08" },
        new ADVEntry() { IMGName = "ss00a09", LocText = "dl_adv_ss00a09" },
        new ADVEntry() { IMGName = "ss00a10", LocText = "dl_adv_ss00a10" },
        new ADVEntry() { IMGName = "ss00a11", LocText = "dl_adv_ss00a11" },
        new ADVEntry() { IMGName = "ss00a12", LocText = "dl_adv_ss00a12" },
        new ADVEntry() { IMGName = "ss00a13", LocText = "dl_adv_ss00a13" },
        new ADVEntry() { IMGName = "ss00a14", LocText = "dl_adv_ss00a14" },
        new ADVEntry() { IMGName = "ss00a15", LocText = "dl_adv_ss00a15" },
        new ADVEntry() { IMGName = "ss00a16", LocText = "dl_adv_ss00a16" },
        new ADVEntry() { IMGName = "ss00a17", LocText = "dl_adv_ss00a17" },
        new ADVEntry() { IMGName = "ss00a19", LocText = "dl_adv_ss00a19" },
        new ADVEntry() { IMGName = "ss00a20", LocText = "dl_adv_ss00a20" },
        new ADVEntry() { IMGName = "ss00a21", LocText = "dl_adv_ss00a21" },
        new ADVEntry() { IMGName = "ss00a22", LocText = "dl_adv_ss00a22" },
        new ADVEntry() { IMGName = "ss00a23", LocText = "dl_adv_ss00a23" },
        new ADVEntry() { IMGName = "ss00a24", LocText = "dl_adv_ss00a24" },
        new ADVEntry() { IMGName = "ss00a25", LocText = "dl_adv_ss00a25" },
        new ADVEntry() { IMGName = "ss00a26", LocText = "dl_adv_ss00a26" },
        new ADVEntry() { IMGName = "ss00a27", LocText = "dl_adv_ss00a27" },
    };

    /// <summary>
    /// Used only while the tutorial is at Download_02. Its final entry has an empty LocText, so
    /// that frame shows no caption, and as the last entry it is never faded out.
    /// </summary>
    public static readonly List<ADVEntry> ADVEntries_02 = new List<ADVEntry>()
    {
        new ADVEntry() { IMGName = "ss00b01", LocText = "dl_adv_ss00b01" },
        new ADVEntry() { IMGName = "ss00b02", LocText = "dl_adv_ss00b02" },
        new ADVEntry() { IMGName = "ss00b03", LocText = "dl_adv_ss00b03" },
        new ADVEntry() { IMGName = "ss00b04", LocText = "dl_adv_ss00b04" },
        new ADVEntry() { IMGName = "ss00b05", LocText = "dl_adv_ss00b05" },
        new ADVEntry() { IMGName = "ss00b06", LocText = "dl_adv_ss00b06" },
        new ADVEntry() { IMGName = "ss00b07", LocText = "dl_adv_ss00b07" },
        new ADVEntry() { IMGName = "ss00b08", LocText = "dl_adv_ss00b08" },
        new ADVEntry() { IMGName = "ss00b09", LocText = "dl_adv_ss00b09" },
        new ADVEntry() { IMGName = "ss00b10", LocText = "dl_adv_ss00b10" },
        new ADVEntry() { IMGName = "ss00b11", LocText = "dl_adv_ss00b11" },
        new ADVEntry() { IMGName = "ss00b12", LocText = "dl_adv_ss00b12" },
        new ADVEntry() { IMGName = "ss00b13", LocText = "dl_adv_ss00b13" },
        new ADVEntry() { IMGName = "ss00b14", LocText = "dl_adv_ss00b14" },
        new ADVEntry() { IMGName = "ss00b15", LocText = "dl_adv_ss00b15" },
        new ADVEntry() { IMGName = "ss00b16", LocText = "dl_adv_ss00b16" },
        new ADVEntry() { IMGName = "ss00b17", LocText = "dl_adv_ss00b17" },
        new ADVEntry() { IMGName = "dl_adv_continued", LocText = string.Empty }
    };

    /// <summary>
    /// True from LaunchAnim until the final frame's hold ends.
    /// </summary>
    public bool IsPlaying { get; private set; }
    /// <summary>
    /// Set by OnTap_Next and cleared before each frame's hold, so a tap made during a fade-in is
    /// discarded.
    /// </summary>
    bool askedNext = false;

    void Awake()
    {
        // Puts both tweens at their start state so the first PlayForward fades in from hidden.
        ImageTweener.ResetToBeginning();
        TextTweener.ResetToBeginning();

        // LaunchAnim sets IsPlaying before activating the object, so when that activation triggers
        // Awake, the object is not hidden again.
        if (IsPlaying == false) {
            gameObject.SetActive(false);
        }
    }

    public void LaunchAnim()
    {
        // Repeated calls while a slideshow is running do nothing, which prevents a second
        // coroutine from driving the same tweeners.
        if (IsPlaying == false) {
            IsPlaying = true;
            gameObject.SetActive(true);

            var advEntries = AssetBundleLoadingADVController.ADVEntries_01;
            if(SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.Download_02) {
                advEntries = AssetBundleLoadingADVController.ADVEntries_02;
            }

            // StartCoroutine needs an active GameObject, which is why SetActive(true) comes first.
            StartCoroutine(DoAnim_IE(advEntries));
        }
    }

    IEnumerator DoAnim_IE(List<ADVEntry> advEntries)
    {
        for (int i = 0; i < advEntries.Count; ++i) {
            // For example, IMGName "ss00a01" gives the path "AssetBundleADV/ss00a01".
            var texturePath = string.Format("AssetBundleADV/{0}", advEntries[i].IMGName);
            Image.texture = ResourceLoader.LoadAsset<Texture>(texturePath);

            // An empty key clears the caption instead of being looked up.
            if (!string.IsNullOrEmpty(advEntries[i].LocText)) {
                Text.text = Localization.Get(advEntries[i].LocText);
            } else {
                Text.text = string.Empty;
            }

            ImageTweener.PlayForward();
            // The text fade starts only after the image tween's duration has passed, so the
            // caption appears after the picture.
            yield return new WaitForSeconds(ImageTweener.duration);

            TextTweener.PlayForward();

            askedNext = false;
            float timer = delayBetweenFrames;
            while (timer > 0) {
                // A tap forces the timer to zero, and the subtraction below makes it negative. For
                // example, with 7 seconds left, a tap gives 0 minus the frame delta, and the loop
                // exits after that frame's yield.
                if (askedNext)
                    timer = 0;

                timer -= Time.unscaledDeltaTime;
                yield return null;
            }

            // With 18 entries, i = 17 gives 18 >= 18, so the last frame is left on screen.
            var isLastEntry = (i+1) >= advEntries.Count;
            if (isLastEntry == false) {
                ImageTweener.PlayReverse();
                TextTweener.PlayReverse();
                // Only the image tween's duration is awaited before the next texture and caption
                // are assigned.
                yield return new WaitForSeconds(ImageTweener.duration);
            }
        }

        // The object stays active with the last frame showing, and LaunchAnim may run again.
        IsPlaying = false;
    }

    /// <summary>
    /// Has an effect only during a frame's hold loop, because the flag is cleared before each hold
    /// starts.
    /// </summary>
    public void OnTap_Next()
    {
        askedNext = true;
    }

    /// <summary>
    /// One slideshow frame. IMGName is resolved under AssetBundleADV/, and LocText is a
    /// localization key, where an empty value means no caption.
    /// </summary>
    public class ADVEntry
    {
        public string IMGName = string.Empty;
        public string LocText = string.Empty;
    }
}
