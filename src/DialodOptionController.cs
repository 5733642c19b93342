/*
 * Options dialog that switches BGM, SE and voice volume between 0 and 1 through SoundManager and
 * steps Unity's quality level. OpenDialog rebinds each button pair and refreshes the quality label
 * before base.Open, so the shown state matches current values. In each sound pair button_off is
 * visible when the volume is zero and tapping it sets 1; button_on is visible otherwise and
 * tapping it sets 0. The quality buttons step from nowQuarity, which SetQualitySetting caches and
 * refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialodOptionController : ADialog
{
    [SerializeField]
    private SoundSetting BGMSetting;

    [SerializeField]
    private SoundSetting SESetting;

    [SerializeField]
    private SoundSetting VoiceSetting;

    [SerializeField]
    private QualitySetting quaritySetting;

    /// <summary>
    /// Index into QualitySettings.names cached by SetQualitySetting; OnClickPlus and OnClickMinus
    /// step from it, so OpenDialog must have run first.
    /// </summary>
    private int nowQuarity;

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OpenDialog()
    {
        SetBGMSetting();
        SetSESeting();
        SetVoiceSeting();
        SetQualitySetting();
        base.Open();
    }

    public override void Close()
    {
        base.Close();
    }

    public void OnTap_Button()
    {
        this.Close();
    }

    private void SetBGMSetting()
    {
        // Any nonzero volume counts as on, e.g. 0.5 shows only button_on.
        System.Action<float> SetButton = (volume) =>
        {
            BGMSetting.button_off.gameObject.SetActive(volume == 0);
            BGMSetting.button_on.gameObject.SetActive(volume != 0);
        };
        SetButton(SoundManager.GetInstance.BGMVolume);
        // Runtime listeners are cleared before adding so reopening the dialog doesn't stack
        // handlers that would each run per tap.
        BGMSetting.button_off.onClick.RemoveAllListeners();
        BGMSetting.button_off.onClick.AddListener(() =>
        {
            SoundManager.GetInstance.BGMVolume = 1f;
            SetButton(SoundManager.GetInstance.BGMVolume);
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
        });
        BGMSetting.button_on.onClick.RemoveAllListeners();
        BGMSetting.button_on.onClick.AddListener(() =>
        {
            SoundManager.GetInstance.BGMVolume = 0f;
            SetButton(SoundManager.GetInstance.BGMVolume);
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
        });
    }

    private void SetSESeting()
    {
        System.Action<float> SetButton = (volume) =>
        {
            SESetting.button_off.gameObject.SetActive(volume == 0);
            SESetting.button_on.gameObject.SetActive(volume != 0);
        };
        SetButton(SoundManager.GetInstance.SEVolume);
        SESetting.button_off.onClick.RemoveAllListeners();
        SESetting.button_off.onClick.AddListener(() =>
        {
            SoundManager.GetInstance.SEVolume = 1f;
            SetButton(SoundManager.GetInstance.SEVolume);
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
        });
        SESetting.button_on.onClick.RemoveAllListeners();
        // Here the confirm sound plays before SE volume drops to 0 so the tap is still heard; the
        // opposite handler plays it after volume becomes 1.
        SESetting.button_on.onClick.AddListener(() =>
        {
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
            SoundManager.GetInstance.SEVolume = 0f;
            SetButton(SoundManager.GetInstance.SEVolume);
        });
    }

    private void SetVoiceSeting()
    {
        System.Action<float> SetButton = (volume) =>
        {
            VoiceSetting.button_off.gameObject.SetActive(volume == 0);
            VoiceSetting.button_on.gameObject.SetActive(volume != 0);
        };
        SetButton(SoundManager.GetInstance.VoiceVolume);
        VoiceSetting.button_off.onClick.RemoveAllListeners();
        VoiceSetting.button_off.onClick.AddListener(() =>
        {
            SoundManager.GetInstance.VoiceVolume = 1f;
            SetButton(SoundManager.GetInstance.VoiceVolume);
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
        });
        VoiceSetting.button_on.onClick.RemoveAllListeners();
        // Mirrors the SE pair, with the confirm sound played before the voice volume is set to 0.
        VoiceSetting.button_on.onClick.AddListener(() =>
        {
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
            SoundManager.GetInstance.VoiceVolume = 0f;
            SetButton(SoundManager.GetInstance.VoiceVolume);
        });
    }

    private void SetQualitySetting()
    {
        nowQuarity = QualitySettings.GetQualityLevel();
        // The label key is built from the level's name, e.g. a level named High reads
        // QualitySetting_High.
        quaritySetting.currentQuarity.text = Localization.Get($"QualitySetting_{QualitySettings.names[nowQuarity]}");
        // A button is enabled only while a step exists: with 6 levels, level 5 disables plus and
        // level 0 disables minus.
        quaritySetting.button_plus.interactable = nowQuarity + 1 < QualitySettings.names.Length;
        quaritySetting.button_minus.interactable = nowQuarity - 1 >= 0;
    }

    public void OnClickPlus()
    {
        // Clamp keeps the level within 0..names.Length-1 even if called at a bound;
        // SetQualitySetting then refreshes the cache, label and buttons.
        int next = Mathf.Clamp(nowQuarity + 1, 0, QualitySettings.names.Length - 1);
        QualitySettings.SetQualityLevel(next);
        SetQualitySetting();
    }

    public void OnClickMinus()
    {
        int next = Mathf.Clamp(nowQuarity - 1, 0, QualitySettings.names.Length - 1);
        QualitySettings.SetQualityLevel(next);
        SetQualitySetting();
    }

    #region class
    /// <summary>
    /// Serializable so each button pair and label can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    private class SoundSetting
    {
        public Button button_on;
        public Button button_off;
    }

    [System.Serializable]
    private class QualitySetting
    {
        public Text currentQuarity;
        public Button button_plus;
        public Button button_minus;
    }
    #endregion
}
