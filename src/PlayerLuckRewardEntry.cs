/*
 * Shows one player's luck reward row. Awake or Initialize creates a single card entry for the
 * player's first character. Initialize fills in the luck and name and spawns a LuckRewardEntry for
 * each reward. DoAnim plays those entries one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerLuckRewardEntry : MonoBehaviour
{
	/// <summary>
	/// カードエントリーのプレハブ
	/// </summary>
	public UICardEntry CardEntryPrefab;

	/// <summary>
	/// カードエントリーのホルダー
	/// </summary>
	public Transform CardEntryHolder;

	public LuckRewardEntry LuckRewardEntry;

	public Transform Holder;

	/// <summary>
	/// Filled by Initialize and never cleared, so each call adds to the entries DoAnim plays.
	/// </summary>
	private List<LuckRewardEntry> luckRewardEntries = new List<LuckRewardEntry>();

	private UICardEntry CardEntry;

	public Text Luck;

	public Text UserName;

	public GameObject BG;

	/// <summary>
	/// 初動化処理
	/// </summary>
	void Awake()
	{
		this.generateCardEntry();
	}

	/// <summary>
	/// カード生成処理
	/// </summary>
	private void generateCardEntry()
	{
		// The null check lets both Awake and Initialize call this, whichever runs first, without
		// creating a second card.
		if (this.CardEntry == null)
		{
			var newCardEntry = GameObject.Instantiate(this.CardEntryPrefab.gameObject) as GameObject;
			newCardEntry.transform.SetParent(this.CardEntryHolder, false);
			newCardEntry.GetComponent<RectTransform>().Stretch();

			this.CardEntry = newCardEntry.GetComponent<UICardEntry>();
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize(Models.PlayerInfoModel playerInfoModel, LuckRewardInfo luckRewardInfo)
	{
		this.generateCardEntry();


		Luck.text = playerInfoModel.GetTotalLuck().ToString();

		UserName.text = playerInfoModel.nickname;

		// playerInfoModel must have at least one character; only the first is shown.
		Models.PlayerCharacterModel cardModel = new Models.PlayerCharacterModel(playerInfoModel.characters[0]);
		this.CardEntry.Initialize(cardModel);

		// A null info or reward list leaves no entries, which makes DoAnim show the background
		// instead.
		if (luckRewardInfo != null && luckRewardInfo.reward != null)
		{
			for (int i = 0; i < luckRewardInfo.reward.Count; i++)
			{
				var newCardEntry = GameObject.Instantiate(this.LuckRewardEntry.gameObject) as GameObject;
				newCardEntry.transform.SetParent(this.Holder, false);
				var entry = newCardEntry.GetComponent<LuckRewardEntry>();
				entry.Initialize(luckRewardInfo.reward[i]);
				this.luckRewardEntries.Add(entry);
			}
		}
	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	public Coroutine DoAnim()
	{
		return this.StartCoroutine(this.DoAnim_IE());
	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	private IEnumerator DoAnim_IE()
	{

		if (this.luckRewardEntries.Count == 0)
		{
			BG.gameObject.SetActive (true);
			yield break;
		}

		for (int i = 0; i < this.luckRewardEntries.Count; i++)
		{
			SoundManager.PlayCommonSE(Constants.UISEType.GetItem);
			// Each entry's PlayAnim result is yielded, so the entries play in sequence.
			yield return this.luckRewardEntries[i].PlayAnim();
		}
	}

}
