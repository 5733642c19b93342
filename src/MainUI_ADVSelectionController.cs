using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the menu's story list from pooled entries each time the menu activates. It rebuilds only
/// when the selected chapter has changed, or on the first activation; a null chapter means the main
/// story list from master data. Entries are sorted by descending sort value, locked ones are
/// skipped, and the empty text is shown when none are unlocked. Tapping an entry starts it through
/// ADVCheckController.
/// </summary>
public class MainUI_ADVSelectionController : MonoBehaviour
{
    public UIMenu TargetMenu;

    public UIADVEntry ADVEntryPrefab;
    public Transform EntryHolder;

    private PoolSystem<UIADVEntry> ADVEntryPool = new PoolSystem<UIADVEntry>();

    public Text _empty_text;

    private bool initialized;

    private Models.MasterData_Chapter CurrChapter;
    private bool m_IsStoryEmpty;

    private void Awake()
    {
        m_IsStoryEmpty = true;
        TargetMenu.OnActivateAction += RefreshMenu;

        // generate 5 pools initially.
        ADVEntryPool.GeneratePoolFromPrefab(ADVEntryPrefab, 5, EntryHolder);
    }

    private void RefreshMenu()
    {
        // The initialized flag forces the first build even when the stored and selected chapters
        // are both null.
        if (CurrChapter != MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter || !initialized)
        {
            int advCount = 0;
            initialized = true;

            // Deactivate all the previous pool
            ADVEntryPool.DeactivateAll();

            List<Models.MasterData_Adv> targetADVList = null;

            CurrChapter = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter;

            if (CurrChapter == null)
            {
                // null == MainStory
                targetADVList = MonoSingleton<WebModelData>.GetInstance.MasterData.Advs.Advs;
            }
            else
            {
                targetADVList = CurrChapter.Advs;
            }

            // ToList builds a new list, so the source list keeps its order; sort values 3, 1, 2
            // come out as 3, 2, 1.
            targetADVList = targetADVList.OrderByDescending((Models.MasterData_Adv x) => x.sort).ToList();


            for (int i = 0; i < targetADVList.Count; ++i)
            {
                // Show only unlocked ADV
                if (!targetADVList[i].IsUnlocked)
                {
                    continue;
                }

                // Generate entry
                UIADVEntry newEntry = ADVEntryPool.Get();

                advCount++;

                newEntry.Initialize(targetADVList[i]);
                newEntry.OnTapEntry += OnTap_ADVEntry;

                newEntry.gameObject.SetActive(true);
            }

            // The flag is kept between activations that skip the rebuild, so the empty text stays
            // in step with the last list built.
            m_IsStoryEmpty = advCount <= 0;
        }

        if (_empty_text != null)
        {
            _empty_text.enabled = m_IsStoryEmpty;
        }

    }

    public void OnTap_ADVEntry(UIEntry<Models.MasterData_Adv> entry)
	{
		// Entries with no model are ignored.
		if (entry != null && entry.Model != null)
		{
			StartADV(entry.Model);
		}
	}
	public void StartADV(Models.MasterData_Adv advData)
	{
		SimpleSingleton<ADVCheckController>.GetInstance.StartADV(advData);
	}
}
