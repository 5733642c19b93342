/*
 * Shows one gacha's page: a banner fetched through BannerManager, a pooled button for each price,
 * an optional extra button to draw several times with free points, and a label with the end date.
 * Button taps are raised as OnTap_GachaButton with this gacha and the tapped price. Initialize can
 * be called again on a reused entry and rebuilds the buttons each time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Models;

public class MainUI_GachaEntry : MonoBehaviour {
    public MainUI_GachaButtonEntry ButtonEntryPrefab;
    public Transform Holder;

    public RawImage Banner;
    public UITweener BannerTweener;

    const int MaxFreePlay = 10;

    public GameObject GachaPeriod;
    Text PeriodText;

    PoolSystem<MainUI_GachaButtonEntry> entryPool = new PoolSystem<MainUI_GachaButtonEntry>();
    public List<MainUI_GachaButtonEntry> Buttons = new List<MainUI_GachaButtonEntry>();

    public MasterData_Gacha Gacha { get; private set; }
    public event Action<MasterData_Gacha, MasterData_GachaPrice> OnTap_GachaButton;

    void generateButton(MasterData_GachaPrice gachaPrice) {
        var entry = entryPool.Get();
        entry.Initialize(gachaPrice);
        entry.OnTapEntry -= Entry_OnTapEntry;
        entry.OnTapEntry += Entry_OnTapEntry;
        entry.gameObject.SetActive(true);

        Buttons.Add(entry);
    }

    void Awake(){

        entryPool.GeneratePoolFromPrefab(ButtonEntryPrefab, 2, Holder);
        BannerTweener.ResetToBeginning();
        // FindChild looks only at direct children of GachaPeriod for one named Text.
        PeriodText = GachaPeriod.transform.FindChild("Text").GetComponent<Text>();
    }

    int GetMaxPlayWithFreePoints(MasterData_GachaPrice freePointGachaPrice, int maxPlay) {
        // The cost of one draw, floored. For example, 100 points for 1 draw gives 100, and with
        // 350 free points that gives 3 plays, capped by maxPlay. A price whose cost is below its
        // draw count floors to 0, and the method returns 0.
        var maxPlayWithThisPrice = Mathf.FloorToInt((float)freePointGachaPrice.consume_num/(float)freePointGachaPrice.draw_count);
        if (maxPlayWithThisPrice > 0) {
            var freePoints = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFreeGachaPoints();
            var maxPlayFreeCount = Mathf.FloorToInt((float)freePoints/(float)maxPlayWithThisPrice);
            return Mathf.Min(maxPlayFreeCount, maxPlay);
        }
        return 0;
    }

    public void Initialize(MasterData_Gacha gachaData){
        Gacha = gachaData;

        if (!string.IsNullOrEmpty(gachaData.BannerURL)) {
            // The controller calls Initialize before activating this entry, so the coroutine runs
            // on BannerManager, not on this possibly inactive object.
            SimpleSingleton<BannerManager>.GetInstance.StartCoroutine(WaitForBanner_IE(gachaData.BannerURL));
        }

        //There can be three buttons: play x1, x10 and discount
        entryPool.DeactivateAll();
        Buttons.Clear();
        //regular gacha prices
        for (int i = 0; i < Gacha.GachaPrices.Count; i++) {
            generateButton(Gacha.GachaPrices[i]);
        }

        //special play button (play xMaxFreePlay with free points)
        if (Gacha.GachaType == MasterData_Gacha.Types.Free && Gacha.GachaPrices.Count > 0) {
            int maxPlayFreeCount = GetMaxPlayWithFreePoints(Gacha.GachaPrices[0], MaxFreePlay);
            // The extra button appears only when at least two draws are affordable.
            if (maxPlayFreeCount > 1) {
                // The extra price starts from Clone() of the first price, with its draw count set
                // to the affordable count and its cost scaled to match; for example, 3 draws at
                // 100 each cost 300.
                var newPrice = Gacha.GachaPrices[0].Clone();
                newPrice.draw_count  = maxPlayFreeCount;
                newPrice.consume_num = Gacha.GachaPrices[0].consume_num * newPrice.draw_count;
                generateButton(newPrice);
            }
        }

        var currentTimestamp = ApiManager.GetCurrentServerTimeStamp();
        // Find returns null when no period of type 1 has this gacha's ID; that case is treated
        // as having no end.
        var period = MonoSingleton<WebModelData>.GetInstance.MasterData.Periods.Periods.Find(x=>x.period_type==1 && x.period_id==Gacha.gacha_id);
        // 60*60*24*365 is one year in seconds; a period closing more than a year from now hides
        // the label.
        if(period == null || period.closed_at >= currentTimestamp + (1 * 60 * 60 * 24 * 365)) {
            GachaPeriod.SetActive(false);
        }else{
            // closed_at is read as Unix seconds, and the date is shown in UTC because no time zone
            // conversion is made.
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddSeconds(period.closed_at);
            PeriodText.text = string.Format("開催期間 : {0} まで", dt.ToString("yyyy/MM/dd H:mm"));
        }
    }

    IEnumerator WaitForBanner_IE(string bannerURL){
        if(!string.IsNullOrEmpty(bannerURL)) {
            Texture2D bannerTex = null;
            bool success = SimpleSingleton<BannerManager>.GetInstance.GetTextureForURL(bannerURL, out bannerTex);
            // On a cache miss, the banner is made transparent while the download runs, then the
            // cache is checked again.
            if (!success) {
                Banner.color = Color.clear;
                while(SimpleSingleton<BannerManager>.GetInstance.IsDownloading(bannerURL)) {
                    yield return null;
                }
                SimpleSingleton<BannerManager>.GetInstance.GetTextureForURL(bannerURL, out bannerTex);
            }

            // If no texture arrives, the banner stays transparent.
            if (bannerTex != null) {
                Banner.color = Color.white;
                Banner.texture = bannerTex;
                BannerTweener.PlayForward();
            }
        }
    }

    void Entry_OnTapEntry(UIEntry<MasterData_GachaPrice> entry) {
        if (OnTap_GachaButton != null) {
            OnTap_GachaButton(Gacha, entry.Model);
        }
    }
}
