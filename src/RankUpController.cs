/*
 * Shows the rank-up popup comparing the old and new level's limits. DoRankUp plays the character
 * voice and the jingle, shows the panel and starts RankUp_IE. RankUp_IE fills the labels from user
 * level master data, highlights the values that grew and waits for OnTap_OK before fading out and
 * hiding. While the tutorial is unfinished, an explanation dialog runs alongside.
 * IsDisplayingRankUp keeps a second call from starting another popup while one is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankUpController : MonoBehaviour
{
	/// <summary>
	/// 表示/非表示用の演出クラス
	/// </summary>
	public UITweener VisibilityTweener;

	/// <summary>
	/// UP表記文字色
	/// </summary>
	public Color _up_param_color;

	/// <summary>
	/// アニメーションで切り替わる文字のスクリプト
	/// </summary>
	public Text Level_Before;
	public Text Level_Now;

	public Text Deck_Before;
	public Text Deck_Now;

	public Text Stamina_Before;
	public Text Stamina_Now;

	public Text Friend_Before;
	public Text Friend_Now;



	/// <summary>
	/// OKボタンを押したかどうか
	/// </summary>
	private bool pressedOK;

	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	private bool IsDisplayingRankUp;

	/// <summary>
	/// 初回表示時の文字色
	/// </summary>
	private Color? _default_color;

	private static readonly List<TutorialDialog> TutorialDialogs = new List<TutorialDialog>
	{
		new TutorialDialog
		{
			FrameAnchor = TutorialDialog.FrameAnchors.Top,
			ContentKey = "tutorial_rankup_001",
		},
	};

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		// Awake runs on first activation; DoRankUp sets IsDisplayingRankUp before activating, so a
		// popup opened that way is not hidden here.
		if (!this.IsDisplayingRankUp)
		{
			this.VisibilityTweener.ResetToBeginning();
			this.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// レベルアップアニメーション再生
	/// </summary>
	public Coroutine DoRankUp(int oldLevel, int newLevel)
	{
		// Requires a current deck with at least one character; its main card's voice ID selects
		// the voice.
		int chara_id = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard.voice_id;
		int voiceType = 13;
		BattleVoicePlay(chara_id, voiceType);
		SoundManager.StopAllSE();
		SoundManager.PlayJingle(Constants.JingleType.RankUp);

		// When a popup is already showing, the sound still plays but null is returned, so a caller
		// yielding on it waits one frame.
		if (!this.IsDisplayingRankUp)
		{
			this.IsDisplayingRankUp = true;
			this.VisibilityTweener.PlayForward();
			this.VisibilityTweener.ResetToBeginning();
			this.gameObject.SetActive(true);

			if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
			{
				// The tutorial dialog runs in parallel and is not awaited.
				this.StartCoroutine(this.TutorialRankUp_IE());
			}
			return this.StartCoroutine(this.RankUp_IE(oldLevel, newLevel));
		}
		return null;
	}

	private IEnumerator TutorialRankUp_IE()
	{
		SimpleSingleton<TutorialUIController>.GetInstance.Activate();
		yield return SimpleSingleton<TutorialUIController>.GetInstance.DoExplanation(TutorialDialogs);
		SimpleSingleton<TutorialUIController>.GetInstance.Deactivate();
	}

	/// <summary>
	/// レベルアップアニメーション再生
	/// </summary>
	private IEnumerator RankUp_IE(int oldLevel, int newLevel)
	{
		var oldLevelData = MonoSingleton<WebModelData>.GetInstance.MasterData.UserLevels.GetUserLevelForLevel(oldLevel);
		var newLevelData = MonoSingleton<WebModelData>.GetInstance.MasterData.UserLevels.GetUserLevelForLevel(newLevel);
		// If either level is missing from master data, the popup hides at once without waiting for
		// OK.
		if (oldLevelData != null && newLevelData != null)
		{
			this.Level_Before.text = oldLevelData.level.ToString();
			this.Level_Now.text = newLevelData.level.ToString();

			this.Deck_Before.text = oldLevelData.max_deck_num.ToString();
			this.Deck_Now.text = newLevelData.max_deck_num.ToString();

			this.Stamina_Before.text = oldLevelData.max_stamina.ToString();
			this.Stamina_Now.text = newLevelData.max_stamina.ToString();

			this.Friend_Before.text = oldLevelData.max_friend_num.ToString();
			this.Friend_Now.text = newLevelData.max_friend_num.ToString();

			// The label colour is captured once, before any recolouring, so later popups can
			// restore it.
			if (!this._default_color.HasValue)
			{
				this._default_color = this.Level_Now.color;
			}
			Color default_color = this._default_color.Value;
			// Only values that went up get the highlight colour; equal or lower values use the
			// default.
			this.Level_Now.color = oldLevelData.level >= newLevelData.level ? default_color : this._up_param_color;
			this.Deck_Now.color = oldLevelData.max_deck_num >= newLevelData.max_deck_num ? default_color : this._up_param_color;
			this.Stamina_Now.color = oldLevelData.max_stamina >= newLevelData.max_stamina ? default_color : this._up_param_color;
			this.Friend_Now.color = oldLevelData.max_friend_num >= newLevelData.max_friend_num ? default_color : this._up_param_color;

			this.VisibilityTweener.PlayForward();
			this.pressedOK = false;
			while (!this.pressedOK)
			{
				yield return null;
			}
			this.VisibilityTweener.PlayReverse();
			// Hiding waits for the reverse tween to finish.
			yield return new WaitForSeconds(this.VisibilityTweener.duration);
		}
		this.IsDisplayingRankUp = false;
		this.gameObject.SetActive(false);
	}


	/// <summary>
	/// OKボタンを押した時の挙動
	/// </summary>
	public void OnTap_OK()
	{
		this.pressedOK = true;
	}

	public void BattleVoicePlay(int charaID, int voicetype)
	{
		string category = string.Format("{0}{1}", "VOICE/CHARACTER_", charaID);
		// Example: charaID 12 and voicetype 13 give category VOICE/CHARACTER_12 and prefix b_1213;
		// a voicetype of 5 would be padded to 05.
		string prefix = string.Format("{0}{1}{2:00}", "b_", charaID, voicetype);
		if (string.IsNullOrEmpty(prefix)) return;

		SoundManager.PlayVoice(category, prefix);
	}
}
