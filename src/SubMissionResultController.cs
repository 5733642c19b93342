/*
 * Fills in and animates the battle result's sub-mission rows and luck reward rows. Initialize
 * pairs rewards with sub-mission entries up to the shorter of the two lists. It gives luck entry 0
 * to the owner of the current deck and entries 1 onward to the online decks in order. Each luck
 * entry is matched to a reward by view_id, and entries without a player are hidden. DoAnim then
 * plays the filled sub-mission entries one after another, followed by the luck entries.
 */
using UnityEngine;
using System.Collections;

using Models;
using System.Collections.Generic;

public class SubMissionResultController : MonoBehaviour
{
    public List<SubMissionResultEntry> SubMissionsEntries = new List<SubMissionResultEntry>();
    public List<PlayerLuckRewardEntry> PlayerLuckEntries = new List<PlayerLuckRewardEntry>();

    public void Initialize(List<IRewardInfo> missionReward, List<LuckRewardInfo> luckRewards)
    {
        // Submission results
        int missionIndex = 0;
        // Entries beyond the reward count are left as they are, not hidden.
        for ( ; missionIndex < missionReward.Count && missionIndex < SubMissionsEntries.Count ; ++missionIndex)
        {
            SubMissionsEntries[missionIndex].Initialize(missionReward[missionIndex]);
        }
        
        // Luck rewards
		LuckRewardInfo playerLuck = null;
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck.PlayerOwner != null)
		{
			// The local player's reward is matched by the user's view_id; Find returns null when
			// none matches, and the entry is still initialized and shown.
			playerLuck = luckRewards.Find( x => x.view_id == MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id );
			PlayerLuckEntries[0].Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck.PlayerOwner, playerLuck);
			PlayerLuckEntries[0].gameObject.SetActive(true);
		}
		else
		{
			PlayerLuckEntries[0].gameObject.SetActive(false);
		}
        for (int i = 1 ; i < PlayerLuckEntries.Count ; ++i)
        {
            // Entry i shows online deck i-1, e.g. with 4 entries and 2 online decks, entries 1 and
            // 2 are shown and entry 3 is hidden.
            int deckIndex = i - 1;
            if (deckIndex < MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.OnlineDecks.Count)
            {
				PlayerInfoModel playerModel = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.OnlineDecks[deckIndex].PlayerOwner;
				if (playerModel != null)
				{
					playerLuck = luckRewards.Find( x => x.view_id == playerModel.view_id );
					PlayerLuckEntries[i].Initialize(playerModel, playerLuck);
					PlayerLuckEntries[i].gameObject.SetActive(true);
				}
				else
				{
					PlayerLuckEntries[i].gameObject.SetActive(false);
				}
            }
            else
            {
                PlayerLuckEntries[i].gameObject.SetActive(false);
            }
        }
    }

    public Coroutine DoAnim(List<IRewardInfo> missionReward, List<LuckRewardInfo> luckRewards)
    {
        return StartCoroutine(DoAnim_IE(missionReward, luckRewards));
    }

    IEnumerator DoAnim_IE(List<IRewardInfo> missionReward, List<LuckRewardInfo> luckRewards)
    {
        // Submission results
        int missionIndex = 0;
        // Uses the same bound as Initialize, so only the rows that were filled are animated.
        for ( ; missionIndex < missionReward.Count && missionIndex < SubMissionsEntries.Count ; ++missionIndex)
        {
            yield return SubMissionsEntries[missionIndex].PlayAnim();
        }

        // Luck rewards
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.memberData.Count > 0)
        {
            // Runs memberData.Count + 1 times, entry 0 plus one per member, e.g. 2 members animate
            // entries 0, 1 and 2. PlayerLuckEntries must therefore hold more entries than there
            // are members.
            for (int i = 0 ; i <= MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.memberData.Count ; ++i)
            {
                yield return PlayerLuckEntries[i].DoAnim();
            }
        }
        else
        {
            // With no members, only the first luck entry is animated.
            yield return PlayerLuckEntries[0].DoAnim();
        }
    }
}
