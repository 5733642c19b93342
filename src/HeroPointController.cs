/*
 * Fills in the hero point breakdown for the result screen and reveals it step by step. Initialize
 * computes the base points and the rarity, multiplayer and campaign multipliers shown as labels.
 * Play_Animation turns on the listed entries one by one and finally the medal object. The total
 * shown is the medal count passed in, and the amount credited is shown clamped to a cap taken from
 * item master data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

// 獲得ポイント演出
public class HeroPointController : MonoBehaviour
{
	//個別カード取得演出用
	public GameObject getMedal;
	public Text medalValue;
	public Text rarityTitle;
	public Text rarityRate;
	public Text isMultiTitle;
	public Text isMultiRate;
	public Text specialRate;
	public Text totalValue;
	public Text mediaFrameCount;
	public Text limitText;

	/// <summary>
	/// 順に表示するエントリー
	/// </summary>
	public List<GameObject> PlayerLuckEntries = new List<GameObject>();

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize(int heroMedalCount, int addBasePoint)
	{
			TextSettings(heroMedalCount, addBasePoint);
	}

	private void TextSettings(int heroMedalCount, int addBasePoint){
		// Base points come from the selected quest plus the server's addition, so a quest must be
		// selected.
		int basePoint = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.base_hero_point + addBasePoint;
		int freeGachaPoints = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFreeGachaPoints();
		int itemId = 4;
		// The cap comes from the item master entry with ID 4; freeGachaPoints is counted against
		// it below.
		int maxCount = (int)MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(itemId).max_count;

		int totalRarity = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.totalRarity;
		float rarityMutilValue = 0;

		int isMultiCount = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.memberList.Count;
		float isMultiValue = 0;

		List<int> rarityKeyList = new List<int>(Constants.RarityRate.Keys);
		limitText.text =  string.Empty;

		// Takes the rate of the first key, in the collection's enumeration order, that is not less
		// than totalRarity; if no key qualifies, the multiplier stays 0.
		foreach (int key in rarityKeyList)
		{
			if (key < totalRarity)
				continue;

			rarityMutilValue = Constants.RarityRate[key];
			break;
		}

		medalValue.text = string.Format(Localization.Get("BattleResult_GetCount"), basePoint);
		rarityTitle.text = string.Format(Localization.Get("BattleResult_RarityTitle"), totalRarity);
		rarityRate.text = string.Format(Localization.Get("BattleResult_Rate"), rarityMutilValue);

		// A member count of 0 or 1 shows dashes and leaves the multiplier at 0, which becomes 1
		// below.
		if(isMultiCount <= 1)
		{
			isMultiTitle.text = string.Format(Localization.Get("BattleResult_MultiTitle"), "-");
			isMultiRate.text = "-";
		}
		else
		{

			// From 2 to 4 members the rate is looked up by exact count; above 4 the method returns
			// here, leaving the campaign, total and limit labels untouched.
			if(isMultiCount <= 4)
			{
				List<int> multiKeyList = new List<int>(Constants.MultiRate.Keys);

				foreach (int key in multiKeyList)
				{
					if (key != isMultiCount)
						continue;

					isMultiValue = Constants.MultiRate[key];
					break;
				}

				isMultiTitle.text = string.Format(Localization.Get("BattleResult_MultiTitle"), isMultiCount);
				isMultiRate.text = string.Format(Localization.Get("BattleResult_Rate"), isMultiValue);

			}
			else
			{
				return;
			}
		}

		float specialMutilValue = 0;

		long current = ApiManager.GetCurrentServerTimeStamp();
		// Campaigns of type 5 that are open at the current server time have their val added
		// together.
		var campains = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.Campaigns.FindAll (x => x.type == 5);

		if (campains.Count != 0) {
			foreach (var hitCampains in campains) {
				if (hitCampains.opened_at <= current && current <= hitCampains.closed_at) {
					specialMutilValue += hitCampains.val;
				}
			}
		}

		// With no active campaign the label shows a dash and the multiplier becomes 1; otherwise
		// the label shows the sum divided by 100 and rounded.
		if(specialMutilValue <= 0){
			specialRate.text = "-";
			specialMutilValue = 1;
		}else{
			specialRate.text = string.Format(Localization.Get("BattleResult_Rate"), Mathf.Round(specialMutilValue/100));
		}
			

		if(isMultiValue <= 0)
		{
			isMultiValue = 1;
		}

		// The product is truncated to int, but the check below replaces it with heroMedalCount
		// whenever they differ, so the total always shows heroMedalCount.
		basePoint = (int)(basePoint * (rarityMutilValue * isMultiValue * specialMutilValue));

		if (heroMedalCount != basePoint)
		{
			basePoint = heroMedalCount;
			}

		totalValue.text =  string.Format(Localization.Get("BattleResult_GetCount"), basePoint);

		int limitCount = basePoint;

		// Example: with a cap of 100, 90 already counted and 25 earned, the limit label appears
		// and the count shown drops to 10.
		if (maxCount < freeGachaPoints + limitCount)
		{
			limitText.text = string.Format(Localization.Get("BattleResult_LimitTitle"), maxCount);

			if(maxCount - freeGachaPoints < limitCount)
			{
				limitCount =  maxCount - freeGachaPoints;
			}
		}

		mediaFrameCount.text = string.Format(Localization.Get("BattleResult_TotalCount"), limitCount);

	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	public IEnumerator Play_Animation()
	{
		// Entries are revealed 0.3 seconds apart, and the medal appears after a further second.
		for (int i = 0; i < this.PlayerLuckEntries.Count; i++)
		{
			this.PlayerLuckEntries[i].gameObject.SetActive(true);
			SoundManager.PlayCommonSE(Constants.UISEType.Change);
			yield return new WaitForSeconds(0.3f);
		}
		yield return new WaitForSeconds(1f); 
		SoundManager.PlayCommonSE(Constants.UISEType.Sell);
		getMedal.SetActive(true);
		yield return new WaitForSeconds(0.5f); 

		yield return null;
	}
}
