/*
 * Plays a common UI sound effect on click, looked up from ClickSound through
 * SEIdForClickSoundType. On a Button the sound comes from the onClick listener added in Awake,
 * which Unity fires only for interactable buttons. OnPointerClick covers the disabled case by
 * playing the warning sound when ClickOtherSE is Warning. On objects without a Button,
 * OnPointerClick plays ClickSound on every click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// ボタンにつけるやつ。ボタン押したら音がなる！
/// </summary>
public class UIButtonSound : MonoBehaviour ,IPointerClickHandler
{
	/// <summary>
	/// クリックした時にあわせる音
	/// </summary>
	public enum ClickOtherSEs
	{
		None,       // 無音
		Warning,    // 警告音
	}

	/// <summary>
	/// 「クリックした時にあわせる音」ごとの、SEのtype
	/// </summary>
	private static readonly Dictionary<ClickSounds, Constants.UISEType> SEIdForClickSoundType = new Dictionary<ClickSounds, Constants.UISEType>()
	{
		{ClickSounds.Validate,Constants.UISEType.Validate},
		{ClickSounds.Invalidate,Constants.UISEType.Invalidate},
		{ClickSounds.Warning,Constants.UISEType.Warning},
		{ClickSounds.GetItems,Constants.UISEType.GetItem},
		{ClickSounds.Change,Constants.UISEType.Change},
		{ClickSounds.Sell,Constants.UISEType.Sell},
		{ClickSounds.LevelUp,Constants.UISEType.LevelUp},
	};

	/// <summary>
	/// SEを再生するタイミングの候補のenum
	/// </summary>
	public enum ClickSounds
	{
		None,		// 無音
		Validate,	// 通常の完了音や選択時の音
		Invalidate,	// 通常のキャンセルやボタン選択解除音
		Warning,	// エラー用の警告音
		GetItems,	// ドロップ受取音
		Change,     // 切り替え音
		Sell,       // 売却音
		LevelUp,    // レベルアップ音
	}

	public ClickOtherSEs ClickOtherSE;

	public ClickSounds ClickSound = ClickSounds.Validate;

	//	Private Member

	private Button thisButton;
	private Toggle thisToggle;

	void Awake()
	{
		thisButton = gameObject.GetComponent<Button>();
		thisToggle = gameObject.GetComponent<Toggle>();

		//クリック音をなす関数をonClickに追加
		if( thisButton != null )
		{
			// A null onClick is replaced with a new event so that the listener can be attached.
			if( thisButton.onClick == null )
			{
				thisButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
			}
			thisButton.onClick.AddListener( OnButtonTapped );
		}
	}

	/// <summary>
	/// For a Button the normal sound is left to OnButtonTapped, so an interactable button does not
	/// play twice.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		//ボタンの場合
		if( thisButton != null )
		{
            //押下を無効にされてる場合
			if( ClickOtherSE == ClickOtherSEs.Warning && !thisButton.interactable )
			{
				if( ClickOtherSE == ClickOtherSEs.Warning )
				{
					SoundManager.PlayCommonSE(Constants.UISEType.Warning);
				}
			}
		}
		else
		{
			Constants.UISEType se = Constants.UISEType.None;
			if( ClickSound != ClickSounds.None )
			{
				if( SEIdForClickSoundType.TryGetValue( ClickSound , out se ) )
				{
					SoundManager.PlayCommonSE(se);
				}
            }
		}
	}

	public void OnButtonTapped()
	{
        //クリック音があるなら鳴らす
        Constants.UISEType se = Constants.UISEType.None;
        if ( ClickSound != ClickSounds.None )
        {
            if ( SEIdForClickSoundType.TryGetValue( ClickSound , out se ) )
            {
                SoundManager.PlayCommonSE( se );
            }
        }
	}

	/// <summary>
	/// Plays ClickSound only when value is true, so a toggle being switched off stays silent.
	/// </summary>
	public void OnToggleTapped( bool value )
	{
		Constants.UISEType se = Constants.UISEType.None;
		if( ClickSound != ClickSounds.None )
		{
			if( value )
			{
				if( SEIdForClickSoundType.TryGetValue( ClickSound , out se ) )
				{
					SoundManager.PlayCommonSE(se);
				}
			}
		}
	}
}
