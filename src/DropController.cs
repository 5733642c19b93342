/*
 * Plays the drop-and-experience phase of the battle result. Initialize fills the labels from the
 * current quest and user data. DoAnim starts one coroutine that shows the coin and experience
 * totals, animates the experience gauge through any rank-ups, then spawns one BattleResultEntry
 * per reward and waits for each entry's animation in turn. The gauge animation writes the new
 * level and experience straight into UserInfos as it runs, so this display code advances the
 * user's level data. Item and stone drops are combined by type and ID before they are displayed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

// 獲得アイテム演出
public class DropController : MonoBehaviour
{
	public Text CoinText;
	public Text ExpText;
	public Text RankText;
	public Text QuestName;
	public Text MainMissionText;

	public BattleResultEntry BattleResultEntryPrefab;

	/// <summary>
	/// ドロップエントリーのホルダー
	/// </summary>
	public Transform EntryHolder;

	/// <summary>
	/// ゲージのスクリプト
	/// </summary>
	public UIGauge ExpGauge;

	/// <summary>
	/// 経験値の文字のスクリプト
	/// </summary>
	public Text RemainingExp;

	/// <summary>
	/// アニメーション用クラス
	/// </summary>
	public RankUpController RankUpController;

	/// <summary>
	/// UIゲージの満タンにかかる時間（秒）
	/// </summary>
	const float FullExpGaugeTime = 1f;

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize()
	{
		this.CoinText.text = string.Empty;
		this.ExpText.text = string.Empty;

		// Without a selected quest both labels are blanked rather than left with scene text.
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			this.QuestName.text = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.name;
			this.MainMissionText.text = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestMission.name;
		}
		else
		{
			this.QuestName.text = string.Empty;
			this.MainMissionText.text = string.Empty;
		}

		// The gauge and labels start from the user's state before this quest's experience is
		// added; DoExp_IE moves them forward.
		this.ExpGauge.Value = MonoSingleton<WebModelData>.GetInstance.UserInfos.ExpRatio;
		this.RankText.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.level.ToString();
		this.RemainingExp.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel.ToString();
	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	public Coroutine DoAnim(QuestRewardInfo questRewardInfo, List<Models.MasterData_DropObject> dropItems)
	{
		// Returns the Coroutine so the caller can yield on it until every drop entry has finished.
		return this.StartCoroutine(this.DoAnim_IE(questRewardInfo, dropItems));
	}

    /// <summary>
    /// UIゲージの演出処理
    /// </summary>
    private IEnumerator DoEXPGaugeAnim_IE(float targetValue, float lerpTime, long expFrom, long expTo)
    {
		// Moves the gauge from its current value to targetValue and the remaining-experience label
		// from expFrom to expTo over lerpTime seconds, playing the meter sound each frame; a
		// lerpTime of zero or less skips the loop.
		var startValue = this.ExpGauge.Value;
        var timer = 0f;
        while (timer < lerpTime)
        {
			SoundManager.PlayCommonSE(Constants.UISEType.Meter);
            timer += Time.deltaTime;
            this.ExpGauge.Value = Mathf.Lerp(startValue, targetValue, timer / lerpTime);
            this.RemainingExp.text = Mathf.RoundToInt(Mathf.Lerp(expFrom, expTo, timer / lerpTime)).ToString();
            yield return null;
        }
        // Stops the meter sound and writes the end values, which also covers the case where the
        // loop never ran.
        SoundManager.StopAllSE();
        this.ExpGauge.Value = targetValue;
        this.RemainingExp.text = expTo.ToString();
        yield return null;
    }

    /// <summary>
    /// 経験値増減
    /// </summary>
    private IEnumerator DoExp_IE(QuestRewardInfo questRewardInfo)
    {
		// Consumes the gained experience one level at a time until none is left.
		long addExp = questRewardInfo.exp;

		while (addExp > 0)
		{
            // Read inside the loop because each rank-up below changes the user's level and
            // remaining experience.
            var currLevel = MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel;
            var expForRankUp = MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel; ;

            // Example: addExp 150, with 100 left to the next level and required_exp 400, takes
            // this branch. The gauge fills over 100/400 of a second, addExp drops to 50, and the
            // next pass uses the new level's figures.
            if (addExp >= expForRankUp) // ランクアップ
            {
                float lerpTime = Mathf.Lerp(0f, FullExpGaugeTime, (float)expForRankUp / (float)currLevel.required_exp);
				yield return StartCoroutine(this.DoEXPGaugeAnim_IE(FullExpGaugeTime, lerpTime, MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel, 0));

                addExp -= expForRankUp;
				// Level and exp are written to UserInfos here so the next pass reads the new
				// level.
				MonoSingleton<WebModelData>.GetInstance.UserInfos.level = MonoSingleton<WebModelData>.GetInstance.UserInfos.level + 1;
				MonoSingleton<WebModelData>.GetInstance.UserInfos.exp = 0;
				this.RankText.text = (currLevel.level + 1).ToString();
				// Yields on the rank-up popup until it closes; DoRankUp returns null if a popup is
				// already showing, which yields a single frame.
				yield return this.RankUpController.DoRankUp(currLevel.level, currLevel.level + 1);

				this.ExpGauge.Value = 0f;
                this.RemainingExp.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.required_exp.ToString();
                yield return new WaitForSeconds(0.1f);
			}
			else
			{
				// Example: 50 experience with required_exp 500 and ExpRatio 0.2 gives targetValue
				// 0.3 and a lerpTime of 0.3 seconds, while the label counts down by 50 from the
				// remaining amount.
				var targetValue = ((float)addExp / (float)currLevel.required_exp) + MonoSingleton<WebModelData>.GetInstance.UserInfos.ExpRatio;
                float lerpTime = targetValue * DropController.FullExpGaugeTime;
				yield return StartCoroutine(this.DoEXPGaugeAnim_IE(targetValue, lerpTime, MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel, MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel - addExp));
                
                // Adding the rest to exp and zeroing addExp ends the loop.
                MonoSingleton<WebModelData>.GetInstance.UserInfos.exp += addExp;
                addExp = 0;
			}
		}
	}

	/// <summary>
	/// リワード一覧を結合する
	/// </summary>
	private void MergeDropReward(List<Models.MasterData_DropObject> resultList, List<Models.MasterData_DropObject> listToMerge)
	{
		// Entries with the same object_type and object_id are combined by summing num; for
		// example, an item with ID 7 listed twice with num 2 and 3 becomes one entry of 5. New
		// entries are fresh objects, so listToMerge's objects are not changed.
		for (int i = 0; i < listToMerge.Count; i++)
		{
			var existItem = resultList.Find((x) => x.object_type == listToMerge[i].object_type && x.object_id == listToMerge[i].object_id);
			if (existItem == null)
			{
				existItem = new Models.MasterData_DropObject();
				existItem.object_type = listToMerge[i].object_type;
				existItem.object_id = listToMerge[i].object_id;
				existItem.num = listToMerge[i].num;
				resultList.Add(existItem);
			}
			else
			{
				existItem.num += listToMerge[i].num;
			}
		}
	}

	/// <summary>
	/// アニメーション本体
	/// </summary>
	private IEnumerator DoAnim_IE(QuestRewardInfo questRewardInfo, List<Models.MasterData_DropObject> dropItems)
	{
		// コインを表示
		this.CoinText.text = questRewardInfo.coin.ToString();
		yield return new WaitForSeconds(1f);

		// 経験値を表示
		this.ExpText.text = questRewardInfo.exp.ToString();
		yield return new WaitForSeconds(1f);

		// 経験値ゲージ演出
		if (!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsMaxLevel)
		{
			yield return this.StartCoroutine(this.DoExp_IE(questRewardInfo));
		}

		// Items and stones are pulled out and merged back in, so only they are combined by type
		// and ID, and they end up after the other drops; the caller's list is modified in place.
		var items = dropItems.FindAll(x => x.ObjectType == ApiConstants.ObjectTypes.Item);
		var stones = dropItems.FindAll(x => x.ObjectType == ApiConstants.ObjectTypes.Stone);
		dropItems.RemoveAll(x => x.ObjectType == ApiConstants.ObjectTypes.Item);
		dropItems.RemoveAll(x => x.ObjectType == ApiConstants.ObjectTypes.Stone);

		MergeDropReward(dropItems, items);
		MergeDropReward(dropItems, stones);

		// カードコンテンツ以外報酬を表示
		for (int i = 0; i < dropItems.Count; i++)
		{
			// Each entry is shown only after the previous entry's animation stops playing.
			var newDropObj = GameObject.Instantiate(this.BattleResultEntryPrefab.gameObject) as GameObject;
			newDropObj.transform.SetParent(this.EntryHolder, false);
			var dropEntry = newDropObj.GetComponent<BattleResultEntry>();
			dropEntry.Initialize(dropItems[i]);
			SoundManager.PlayCommonSE(Constants.UISEType.GetItem);
			dropEntry.PlayAnim();
			while (dropEntry.IsPlaying)
			{
				yield return null;
			}
		}
	}
}
