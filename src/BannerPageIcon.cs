/*
 * Fades an image between an off color, parsed from a hex string, and white, using a color tween.
 * Create must run first: it parses the color, sets the tween's endpoints, applies the starting
 * state at once, and then restores the configured duration. If the string cannot be parsed, the
 * icon stays disabled and ActivePageIcon returns without doing anything.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バナーのディレクターアイコン。
/// </summary>
public class BannerPageIcon : MonoBehaviour
{
    #region Variables.
    /// <summary>
    /// アイコン
    /// </summary>
    public Image _icon_img;
    /// <summary>
    /// 16進数カラー値
    /// </summary>
    public string _icon_offcolor;
    /// <summary>
    /// 色のTween
    /// </summary>
    public TweenColor _color_tween;
    /// <summary>
    /// トゥイーンの時間
    /// </summary>
    public float _duration;
    /// <summary>
    /// アイコンは非表示
    /// </summary>
    Color m_OffColor;
    /// <summary>
    /// 有効判定
    /// </summary>
    bool m_IsEnabled;
    #endregion

    /// <summary>
    /// 初期処理
    /// </summary>
    /// <param name="active">ピックアップだったらTrue</param>
    public void Create(bool active)
    {
        if (ColorUtility.TryParseHtmlString(_icon_offcolor, out m_OffColor))
        {
            _color_tween.from = m_OffColor;
            _color_tween.to = Color.white;
            // A zero duration together with ResetToBeginning and the ActivePageIcon call below
            // makes the first state show at once, with no fade.
            _color_tween.duration = 0f;

            _color_tween.ResetToBeginning();
            m_IsEnabled = true;
            ActivePageIcon(active);
            // The real duration is restored only after the first state is set, so only later
            // switches animate.
            _color_tween.duration = _duration;
        }
        else
        {
            m_IsEnabled = false;
            Debug.LogError("16進数カラー値に誤りがあります");
        }
    }
    /// <summary>
    /// アイコン表示切替
    /// </summary>
    /// <param name="show">表示状態</param>
    public void ActivePageIcon(bool show)
    {
        // m_IsEnabled is false until Create has parsed the color, so the tween endpoints are never
        // used unset.
        if (!m_IsEnabled)
        {
            return;
        }

        if (show)
        {
            _icon_img.color = _color_tween.to;
        }
        else
        {
            _icon_img.color = _color_tween.from;
        }
        // Play(true) runs from the off color to white and Play(false) runs back; the color set
        // just above is the state the tween ends on.
        _color_tween.Play(show);
    }
}
