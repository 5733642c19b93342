/*
 * Plays character battle voice lines. Start reads the model's voice_id and builds the base and
 * skill clip paths from it. For a positive id it also loads the voice asset bundle in a coroutine,
 * holding WorldManager's loading lock meanwhile. SettingBattleVoice appends a two-digit line
 * number to the chosen path, loads the clip and plays it through SoundManager. It refuses a line
 * whose priority is lower than that of the line still playing.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public static class EntityVoiceControllerExtension
{
    /// <summary>
    /// As an extension method this can be called on a null controller, which then does nothing.
    /// </summary>
    public static void SetBattleVoice(this EntityVoiceController voiceController, int battleVoiceID, EntityVoiceController.VoicePriorities afterPriority = EntityVoiceController.VoicePriorities.None)
    {
        if (voiceController != null)
        {
            voiceController.SettingBattleVoice(battleVoiceID, afterPriority);
        }
    }
}

public class EntityVoiceController : MonoBehaviour
{
    /// <summary>
    /// Declared in ascending rank; SettingBattleVoice compares the values numerically.
    /// </summary>
    public enum VoicePriorities
    {
        None,
        Skill,
        Switch,
        Death,
    }

    /// <summary>
    /// Battle line numbers (the NN of b_&lt;id&gt;NN); other callers pass 1, 6-9 and 11-13 as numbers.
    /// </summary>
    public enum eBattle
    {
        Start = 1,
        FlyAway = 4,
        Death = 5,
        SwitchIn = 6,
        SwitchInFromTeacher = 7,
        SwitchOut = 8,
        SwitchOutToTeacher = 9,
        Victory = 10,
        Lose = 11,
        Continue = 12,
        RankUp = 13,
    }

    EntityController entity;
    string VoicePath = string.Empty;
    string SkillVoicePath = string.Empty;
    int voiceID;
    VoicePriorities beforePriority;

    AudioSource CharacterVoice;
    
    void Start ()
    {
    	entity = GetComponent<EntityController>();

        voiceID = entity.ModelCharacter.voice_id;
        VoicePath = GetVoicePathForVoiceID(voiceID);
        SkillVoicePath = GetSkillVoicePathForVoiceID(voiceID);

        if(voiceID > 0)
        {
            MonoSingleton<WorldManager>.GetInstance.StartCoroutine(LoadVoiceData_IE());
        }
    }

    IEnumerator LoadVoiceData_IE()
    {
        // The lock is held until the bundle has loaded.
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);

        if (voiceID > 0)
        {
            var voicePack = GetVoicePackForVoiceID(voiceID);

            AssetBundleLoadBundleOperation bundleOP = AssetLoader.LoadBundleAsync(voicePack);
            yield return bundleOP;
        }
        
        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
    }

    /// <summary>
    /// For a voice id of 12 this gives Sounds/VOICE/CHARACTER_12. GetVoicePathForVoiceID then gives
    /// Sounds/VOICE/CHARACTER_12/b_12, and GetSkillVoicePathForVoiceID gives the same path ending
    /// in s_12.
    /// </summary>
    public static string GetVoicePackForVoiceID(int voiceID)
    {
        string id = string.Format("{0}{1}{2}", "Sounds/","VOICE/CHARACTER_", voiceID);
        return id;
    }

    public static string GetVoicePathForVoiceID(int voiceID)
    {
        string id = string.Format("{0}/{1}{2}", GetVoicePackForVoiceID(voiceID), "b_", voiceID);
        return id;
    }

    public static string GetSkillVoicePathForVoiceID(int voiceID)
    {
        return string.Format("{0}/{1}{2}", GetVoicePackForVoiceID(voiceID), "s_", voiceID);
    }

    public void SettingBattleVoice(int battleVoiceID, VoicePriorities afterPriority = VoicePriorities.None)
    {
        // Also ignores calls made before Start has read the id, since voiceID is 0 until then.
        if (voiceID <= 0)
        {
            return;
        }

        // Once the last clip has finished, a line of any priority may play again.
        if (CharacterVoice == null || CharacterVoice.isPlaying == false)
            beforePriority = VoicePriorities.None;

        // A line of equal priority replaces the current one. A lower one is dropped while a higher
        // one plays, as with a Skill line during a Death line.
        if (beforePriority > afterPriority)
            return;

        string path = VoicePath;
        if (afterPriority == VoicePriorities.Skill)
            path = SkillVoicePath;
        
        string battlePath = string.Format("{0}{1:00}", path, battleVoiceID);

        if (string.IsNullOrEmpty(battlePath))
        {
            return;
        }
        
        AudioClip voiceClip = AssetLoader.LoadAsset<AudioClip>(battlePath);
        if (voiceClip != null)
        {
            CharacterVoice = SoundManager.PlayVoice(voiceClip);
            // The priority is recorded only when a clip was found and played.
            beforePriority = afterPriority;
        }
    }
}
