/*
 * Plays background music, sound effects and voices through one persistent singleton, and keeps
 * three volumes that are saved through PlayerPrefsHelper and reloaded in Awake. Music uses a
 * single AudioSource on the manager. Effects and voices come from two pools, each built from a
 * template carrying an AudioSource and an AutoDisable. Clips load from paths under "Sounds/". A
 * music clip may have a "_data" text asset whose loop point Update uses to restart intro-style
 * tracks. Fades run as coroutines on real time, and the static entry points all reach the single
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoSingleton<SoundManager>
{
    public const float DefaultFadeDuration	= 0.3f;
    public const float DefaultSettingTime	= 0f;

    private float _BGMVolume = 1f;
    private float _SEVolume = 1f;
    private float _VoiceVolume = 1f;

    public float BGMVolume
    {
        get { return _BGMVolume; }
        set
        {
            _BGMVolume = value;
            // Unlike the SE and voice setters, this one also writes to the live music source, so
            // the change is heard at once; SE and voice volumes only reach a source when SetData
            // starts the next clip.
            _BGMAudioSource.volume = _BGMVolume;
            PlayerPrefsHelper.SetBGMVolume(_BGMVolume);
        }
    }

    public float SEVolume
    {
        get { return _SEVolume; }
        set
        {
            _SEVolume = value;
            PlayerPrefsHelper.SetSEVolume(_SEVolume);
        }
    }

    public float VoiceVolume
    {
        get { return _VoiceVolume; }
        set
        {
            _VoiceVolume = value;
            PlayerPrefsHelper.SetVoiceVolume(_VoiceVolume);
        }
    }

    public AudioSource BGMAudioSource
    {
        get { return _BGMAudioSource; }
    }


    private AudioSource _BGMAudioSource = null;

    private PoolSystem<AudioSource> SEPool = new PoolSystem<AudioSource>();
    private PoolSystem<AudioSource> VoicePool = new PoolSystem<AudioSource>();
    /// <summary>
    /// SetBGMData replaces this on each music change; loopTime is where Update restarts an
    /// intro-style track.
    /// </summary>
    public BgmDefine bgmSetting;
    /// <summary>
    /// True while the current track should restart at bgmSetting.loopTime instead of Unity looping
    /// it from zero; fadeoutBGM clears it.
    /// </summary>
    private bool isTopBGM;
    /// <summary>
    /// Captured on pause so that resume only unpauses music that was actually playing, not a track
    /// that had already stopped.
    /// </summary>
    private bool wasPlayingBGM;

    public class BgmDefine
    {
        public float loopTime;
        public float endTime;
        public BgmDefine() { }
    }

    protected override void Awake()
    {
        base.Awake();

        // When the base singleton Awake marks this instance for destruction, setup is skipped so
        // no second music source or pool set is built.
        if (this.IsMarkedForDestroy) { return; }

        bgmSetting = new BgmDefine();

        // Must run before the BGMVolume assignment below, because that setter writes to this
        // source.
        _BGMAudioSource = gameObject.AddMissingComponent<AudioSource>();

        BGMVolume = PlayerPrefsHelper.GetBGMVolume();
        SEVolume = PlayerPrefsHelper.GetSEVolume();
        VoiceVolume = PlayerPrefsHelper.GetVoiceVolume();
        GenerateSourcePool();
    }

    /// <summary>
    /// On pause, music is paused only if it has a clip and is playing. Pooled SE and voice sources
    /// are paused only when their GameObject is active, which is the state SetData puts a source in
    /// when it starts a clip. Resume mirrors this.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            if(_BGMAudioSource != null && wasPlayingBGM)
            {
                _BGMAudioSource.UnPause();
            }
            for(int i = 0; i < SoundManager.instance.SEPool.Pool.Count; ++i)
            {
                if(SoundManager.instance.SEPool.Pool[i] != null && SoundManager.instance.SEPool.Pool[i].gameObject.activeSelf)
                {
                    SoundManager.instance.SEPool.Pool[i].UnPause();
                }
            }
            for(int i = 0; i < SoundManager.instance.VoicePool.Pool.Count; ++i)
            {
                if(SoundManager.instance.VoicePool.Pool[i] != null && SoundManager.instance.VoicePool.Pool[i].gameObject.activeSelf)
                {
                    SoundManager.instance.VoicePool.Pool[i].UnPause();
                }
            }
        }
        else
        {
            if(_BGMAudioSource != null && _BGMAudioSource.clip != null)
            {
                wasPlayingBGM = _BGMAudioSource.isPlaying;
                if(wasPlayingBGM)
                {
                    _BGMAudioSource.Pause();
                }
            }
            for(int i = 0; i < SoundManager.instance.SEPool.Pool.Count; ++i)
            {
                if(SoundManager.instance.SEPool.Pool[i] != null && SoundManager.instance.SEPool.Pool[i].gameObject.activeSelf)
                {
                    SoundManager.instance.SEPool.Pool[i].Pause();
                }
            }
            for(int i = 0; i < SoundManager.instance.VoicePool.Pool.Count; ++i)
            {
                if(SoundManager.instance.VoicePool.Pool[i] != null && SoundManager.instance.VoicePool.Pool[i].gameObject.activeSelf)
                {
                    SoundManager.instance.VoicePool.Pool[i].Pause();
                }
            }
        }
    }

    private void Update()
    {
        // With isTopBGM set, PlayBGM has turned the source's loop off, so when the clip finishes
        // and stops it is rewound to loopTime and played again; for a loopTime of 12.5 the first
        // pass plays from 0 and later passes from 12.5.
        if (isTopBGM && !_BGMAudioSource.isPlaying)
        {
            _BGMAudioSource.time = bgmSetting.loopTime;
            _BGMAudioSource.Play();
        }
    }

    private void GenerateSourcePool()
    {
        // Each pool's template GameObject is parented under the manager and passed with a count of
        // five to GeneratePoolFromPrefab.
        GameObject SEAudioSourceGO = new GameObject("SEAudioSource");
        SEAudioSourceGO.transform.parent = this.transform;
        AudioSource SEAudioSource = SEAudioSourceGO.AddComponent<AudioSource>();
        SEAudioSourceGO.AddComponent<AutoDisable>();
        SEPool.GeneratePoolFromPrefab(SEAudioSource, 5, this.transform);

        GameObject VoiceAudioSourceGO = new GameObject("VoiceAudioSource");
        VoiceAudioSourceGO.transform.parent = this.transform;
        AudioSource VoiceAudioSource = VoiceAudioSourceGO.AddComponent<AudioSource>();
        VoiceAudioSourceGO.AddComponent<AutoDisable>();
        VoicePool.GeneratePoolFromPrefab(VoiceAudioSource, 5, this.transform);
    }

    public static void PlayBattleSE(global::Constants.BattleSE se)
    {
        // Zero means no sound for the enum overloads, and the int overload also drops negative
        // IDs.
        if (se == 0)
            return;

        PlayBattleSE((int)se, Vector3.zero);
    }

    public static void PlayBattleSE(int seID, Vector3 position)
    {
        if (seID <= 0)
            return;

        // The ID becomes the file name, so seID 12 loads "Sounds/SE/BATTLE/se12".
        PlaySE("SE/BATTLE", string.Format("se{0}", (int)seID));
    }

    public static void PlayCommonSE(global::Constants.UISEType se)
    {
        if (se == 0)
            return;

        PlaySE("SE/COMMON", string.Format("se{0}", (int)se));
    }

    public static void PlayJingle(global::Constants.JingleType jingle)
    {
        // A jingle value of 3 loads "Sounds/SE/JINGLE/jin_3"; unlike the other enum helpers, zero
        // is not skipped here.
        PlaySE("SE/JINGLE", string.Format("jin_{0}", (int)jingle));
    }

    public static void PlaySE(string foldaName, string seID)
    {
        PlaySE(foldaName, seID, Vector3.zero);
    }

    public static void PlaySE(string foldaName, string seID, Vector3 position)
    {
        // Folder and name are joined under "Sounds/", so ("SE/COMMON", "se4") gives
        // "Sounds/SE/COMMON/se4".
        string path = string.Format("{0}{1}/{2}", "Sounds/", foldaName, seID);
        AudioClip clip = AssetLoader.LoadAsset<AudioClip>(path);

        if (string.IsNullOrEmpty(foldaName))
            return;

        // 無音排除。常に再生失敗するのを回避
        if (clip == null)
            return;

        PlaySE(clip, position);
    }

    public static void PlaySE(AudioClip playclip)
    {
        PlaySE(playclip, Vector3.zero);
    }

    public static void PlaySE(AudioClip playclip, Vector3 position)
    {
        if (playclip != null)
        {
            AudioSource audioSource = SoundManager.instance.SEPool.Get();
            // A spatial blend of 0 makes the effect fully 2D, so its level does not depend on
            // where the listener is.
            audioSource.spatialBlend = 0;
            SoundManager.instance.SetData(audioSource, playclip, SoundManager.instance.SEVolume);
            audioSource.GetComponent<AutoDisable>().SetTimedDisable(playclip.length);
        }
    }

    /// <summary>
    /// Loads the clip asynchronously, from AssetLoader when fromAssetBundle is true or from
    /// ResourceLoader otherwise, and waits on the returned operation before playing. An empty
    /// folder ends it at once, and a failed load reaches PlayVoice as null, which returns without
    /// playing.
    /// </summary>
    static IEnumerator PlayVoice_IE(string folderName, string voiceID, bool fromAssetBundle)
    {
        if (string.IsNullOrEmpty(folderName))
        {
            yield break;
        }

        AudioClip clip = null;
        string path = string.Format("{0}{1}/{2}", "Sounds/", folderName, voiceID);
        if (fromAssetBundle)
        {
            var operation = AssetLoader.LoadAssetAsync<AudioClip>(path);
            yield return operation;
            clip = operation.GetAsset<AudioClip>();
        }
        else
        {
            var res = ResourceLoader.LoadAssetAsync<AudioClip>(path);
            yield return res;
            clip = res.asset as AudioClip;
        }

        PlayVoice(clip);
    }

    public static void PlayVoice(string folderName, string voiceID)
    {
        // Asset bundles are the default source for voices.
        PlayVoice(folderName, voiceID, true);
    }
    public static void PlayVoice(string folderName, string voiceID, bool fromAssetBundle)
    {
        // Runs on the singleton because a coroutine needs a MonoBehaviour to host it.
        MonoSingleton<SoundManager>.GetInstance.StartCoroutine(PlayVoice_IE(folderName, voiceID, fromAssetBundle));
    }

    public static AudioSource PlayVoice(AudioClip playclip)
    {
        if (playclip == null)
        {
            return null;
        }

        var source = SoundManager.instance.VoicePool.Get();
        // Only one voice plays at a time: every voice source is stopped and deactivated here,
        // after Get. If the source just taken is one of them, SetData below reactivates and starts
        // it.
        StopAllVoice();
        SoundManager.instance.SetData(source, playclip, SoundManager.instance.VoiceVolume);
        if (source != null)
        {
            source.GetComponent<AutoDisable>().SetTimedDisable(playclip.length);
        }
        return source;
    }

    public static void PlayBGM(string filename, bool isTop = false)
    {
        // isTop selects intro-loop mode: the source's own loop is turned off and Update restarts
        // the track from bgmSetting.loopTime; otherwise Unity loops the whole clip from zero.
        SoundManager.instance.isTopBGM = isTop;
        AudioClip bgmClip;

        string path = "Sounds/BGM/" + filename;
        bgmClip = AssetLoader.LoadAsset<AudioClip>(path);
        if (bgmClip == null)
            return;

        // The loop data is read before playback starts, so Update never pairs the new clip with
        // the previous track's loop point.
        SoundManager.instance.SetBGMData(bgmClip);
        SoundManager.instance.SetData(SoundManager.instance._BGMAudioSource, bgmClip, SoundManager.instance.BGMVolume);
        SoundManager.instance._BGMAudioSource.loop = isTop == false;
    }

    void SetBGMData(AudioClip clip)
    {
        bgmSetting = new BgmDefine();
        // The data file sits beside the clip and takes its name plus "_data", so clip "title"
        // reads "Sounds/BGM/title_data".
        string setDtbPath = string.Format("Sounds/BGM/{0}_data", clip.name);
        TextAsset data = AssetLoader.LoadAsset<TextAsset>(setDtbPath);
        if (data == null || string.IsNullOrEmpty(data.name))
        {
            // Without a data file the track loops from its start, and its end is the clip length.
            bgmSetting.loopTime = 0f;
            bgmSetting.endTime = clip.length;
            return;
        }

        List<string> setting = LoadCSV(data);
        // Values are taken by position, loop time first and end time second. They are parsed with
        // the invariant culture so "12.5" reads the same under any locale. Text "12.5,98" gives
        // loopTime 12.5 and endTime 98.
        bgmSetting.loopTime = float.Parse(setting[0], System.Globalization.CultureInfo.InvariantCulture);
        bgmSetting.endTime = float.Parse(setting[1], System.Globalization.CultureInfo.InvariantCulture);
    }

    void SetData(AudioSource source, AudioClip clip, float volume)
    {
        // Every channel starts playback through this method. Volume, clip and time are set before
        // the GameObject is activated and Play is called, and the pause and stop code goes by that
        // active state.
        source.volume = volume;
        source.clip = clip;
        source.time = 0f;
        source.gameObject.SetActive(true);
        source.Play();
    }

    /// <summary>SE停止</summary>
    public static void StopSE(string name)
    {
        // Matches active, enabled pool sources by clip name; each match is stopped and its
        // GameObject deactivated, which returns it to the idle state.
        List<AudioSource> seList = instance.SEPool.Pool.FindAll(x => x.isActiveAndEnabled && x.clip.name == name);

        for (int i = 0; i < seList.Count; i++)
        {
            seList[i].Stop();
            seList[i].gameObject.SetActive(false);
        }
    }

    public static void StopAllSE()
    {
        // Every pooled effect is stopped and deactivated, whether or not it was playing.
        for (int i = 0; i < instance.SEPool.Pool.Count; i++)
        {
            instance.SEPool.Pool[i].Stop();
            instance.SEPool.Pool[i].gameObject.SetActive(false);

        }
    }

    /// <summary>Voice停止</summary>
    public static void StopVoice(string name)
    {
        List<AudioSource> seList = instance.VoicePool.Pool.FindAll(x => x.isActiveAndEnabled && x.clip.name == name);

        for (int i = 0; i < seList.Count; i++)
        {
            seList[i].Stop();
            seList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>Voice全停止</summary>
    public static void StopAllVoice()
    {
        // PlayVoice(AudioClip) calls this each time it starts a voice.
        for (int i = 0; i < instance.VoicePool.Pool.Count; i++)
        {
            instance.VoicePool.Pool[i].Stop();
            instance.VoicePool.Pool[i].gameObject.SetActive(false);
        }
    }

    public static void StopBGM()
    {
        // Checks both the instance and the music source, so nothing happens if either is missing.
        if (SoundManager.instance != null && SoundManager.instance._BGMAudioSource != null)
        {
            SoundManager.instance._BGMAudioSource.Stop();
            // After a stop the source holds a new empty clip in place of the old one, so
            // PlayingBGMNameCheck no longer matches the old track's name.
            SoundManager.instance._BGMAudioSource.clip = new AudioClip();
        }
    }

    IEnumerator fadeoutBGM(float fadeDuration)
    {
        // Cleared first so that Update does not restart the fading track from its loop point once
        // it stops.
        isTopBGM = false;
        // Real time is used so the fade keeps its length even when Time.timeScale is 0 or reduced;
        // with a 0.3 s duration, the volume is half its starting value 0.15 s in.
        float currentTime = Time.realtimeSinceStartup;
        float baseVolume = _BGMAudioSource.volume;

        while ((Time.realtimeSinceStartup - currentTime) < fadeDuration)
        {
            float elapsedTime = Time.realtimeSinceStartup - currentTime;
            _BGMAudioSource.volume = Mathf.Lerp(baseVolume, 0, elapsedTime / fadeDuration);
            yield return null;
        }

        _BGMAudioSource.clip = new AudioClip();
        _BGMAudioSource.time = 0f;
        yield return null;
    }

    IEnumerator fadeinBGM(string cue, float fadeTime)
    {
        _BGMAudioSource.clip = AssetLoader.LoadAsset<AudioClip>("Sounds/BGM/" + cue);
        if (_BGMAudioSource.clip == null)
        {
            yield break;
        }

        // A positive fadeTime starts from silence; zero or less starts at BGMVolume at once, and
        // the loop below does not run.
        if (fadeTime > 0f)
        {
            _BGMAudioSource.volume = 0f;
        }
        else
        {
            _BGMAudioSource.volume = BGMVolume;
        }

        SetBGMData(_BGMAudioSource.clip);
        // Fade-in always loops the whole clip and does not change isTopBGM.
        _BGMAudioSource.loop = true;
        _BGMAudioSource.Play();

        float currentTime = Time.realtimeSinceStartup;
        float baseVolume = BGMVolume;
        while ((Time.realtimeSinceStartup - currentTime) < fadeTime)
        {
            float elapsedTime = Time.realtimeSinceStartup - currentTime;
            // Fades toward BGMVolume as it was read when playback started, not toward any later
            // change.
            _BGMAudioSource.volume = Mathf.Lerp(0f, baseVolume, elapsedTime / fadeTime);
            yield return null;
        }
        yield return null;
    }

    void fadeOutFadeInBGM(string cue, float fadeTime = DefaultFadeDuration)
    {
        // フェードアウトさせて、フェードインして新しいキューを流す
        StartCoroutine(fadeOutfadeInBGM(cue, fadeTime));
    }

    void fadeOutBGM(float fadeTime)
    {
        StartCoroutine(fadeoutBGM(fadeTime));
    }

    void fadeInBGM(string cue, float fadeTime)
    {
        StartCoroutine(fadeinBGM(cue, fadeTime));
    }

    IEnumerator fadeOutfadeInBGM(string cue, float fadeTime)
    {
        // Each stage is awaited, so the new cue starts only after the fade-out ends, and the whole
        // change takes about twice fadeTime.
        yield return StartCoroutine(fadeoutBGM(fadeTime));
        yield return StartCoroutine(fadeinBGM(cue, fadeTime));
    }

    public static void FadeOutBGM(float fadeTime = DefaultFadeDuration)
    {
        MonoSingleton<SoundManager>.GetInstance.fadeOutBGM(fadeTime);
    }

    public static void FadeInBGM(string cue, float fadeTime = DefaultFadeDuration)
    {
        MonoSingleton<SoundManager>.GetInstance.fadeInBGM(cue, fadeTime);
    }

    public static void FadeOutFadeInBGM(string cue, float fadeTime = DefaultFadeDuration)
    {
        MonoSingleton<SoundManager>.GetInstance.fadeOutFadeInBGM(cue, fadeTime);
    }

    public static bool VoicePlayingCheck()
    {
        // Only sources the voice pool reports as currently used are checked, and a source counts
        // only while it is actually playing.
        return MonoSingleton<SoundManager>.GetInstance.VoicePool.GetAllCurrentlyUsed().Exists(x => x != null && x.isPlaying);
    }

    public static bool PlayingBGMNameCheck(string name)
    {
        if (MonoSingleton<SoundManager>.GetInstance.BGMAudioSource.clip == null)
        {
            return false;
        }

        // Compares against the clip's asset name, which is the file name without its folder, so
        // PlayBGM("title") matches "title".
        return MonoSingleton<SoundManager>.GetInstance.BGMAudioSource.clip.name == name ? true : false;
    }

    List<string> LoadCSV(TextAsset csv)
    {
        List<string> result = new List<string>();

        string[] splitSeparator = { "\t", ",", "\r", "\n", "\r\n" };
        // Tabs, commas and line breaks all separate values, and empty pieces are dropped, so
        // "12.5\r\n98\r\n" gives ["12.5", "98"].
        string[] lines = csv.text.Split(splitSeparator, System.StringSplitOptions.RemoveEmptyEntries);

        foreach(string text in lines)
        {
            text.Trim();
            result.Add(text);
        }
        return result;
    }
}
