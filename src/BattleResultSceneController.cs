/*
 * Runs the post-battle result sequence as one coroutine started from Awake. It reads the quest
 * result hashtable held by WebModelData and shows drops and experience through DropController,
 * then sub-mission and luck rewards through SubMissionResultController, then hero points through
 * HeroPointController. Each panel appears only after the player taps past the previous one. Taps
 * reach the coroutine through two flags: tappedNext, set by OnTap_Next for continue waits, and
 * isTapOK, set by TapCheck when a dialog closes. After the rewards are merged into the user's data
 * and follow prompts are offered, the quest model is cleared and End leaves the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Models;


public class BattleResultSceneController : ASceneController
{
	public DropController dropController;
	public SubMissionResultController subMissionController;
	public HeroPointController heroPointController;
	/// <summary>
	/// Shown only when the quest dropped nothing, after the drop animation has finished.
	/// </summary>
	public GameObject NoDropIcon;

	// 初期化処理
	protected override void Awake()
	{
		base.Awake();

		// A logged-out user skips the whole sequence; End then clears the quest and End_IE loads
		// the top scene.
		if (!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
		{
			End();
			return;
		}

		if(SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
			SoundManager.PlayBGM("2", false);

		StartCoroutine(DoAnim_IE());
	}
	/// <summary>
	/// Returns the nested table under key, or null when root is null, the key is absent or its
	/// value is not a Hashtable; QuestRewardInfo.LoadData receives that null as is.
	/// </summary>
	private Hashtable GetHashtable(Hashtable root, string key)
	{
		Hashtable hashtable = null;
		if (root != null && root.ContainsKey(key))
		{
			hashtable = (root[key] as Hashtable);
		}
		return hashtable;
	}

	/// <summary>
	/// Unlike GetHashtable, a missing key gives an empty list, so the reward loops below run zero
	/// times; a key whose value is not an ArrayList still yields null.
	/// </summary>
	private ArrayList GetArraylist(Hashtable root, string key)
	{
		ArrayList arraylist = null;
		if (root != null && root.ContainsKey(key))
		{
			arraylist = (root[key] as ArrayList);
		}
		else
		{
			arraylist = new ArrayList();
		}
		return arraylist;
	}

	private IEnumerator DoAnim_IE()
	{
		// All three panels start hidden, so only the drop panel is visible during the first phase.
		dropController.gameObject.SetActive(false);
		subMissionController.gameObject.SetActive(false);
		heroPointController.gameObject.SetActive(false);

		dropController.Initialize();
		dropController.gameObject.SetActive(true);

		// Result data is read only once WorldManager reports ready.
		while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		Hashtable resultData = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestResultData;

		// クエストの報酬獲得処理
		Hashtable questRewardData = GetHashtable(resultData, "quest_reward");
		QuestRewardInfo questRewardInfo = new QuestRewardInfo();
		questRewardInfo.LoadData(questRewardData);

		// サブミッション報酬獲得処理（達成したサブミッションのみ）
		ArrayList missionRewardData = GetArraylist(resultData, "mission_reward");
		List<IRewardInfo> missionRewards = new List<IRewardInfo>();
		for (int i = 0; i < missionRewardData.Count; i++)
		{
			var data = missionRewardData[i] as Hashtable;
			RewardInfo rewardInfo = new RewardInfo();
			rewardInfo.LoadData(data);
			missionRewards.Add(rewardInfo);
		}

		// ラック報酬
		ArrayList luckRewardData = GetArraylist(resultData, "luck_reward");

		List<LuckRewardInfo> luckRewards = new List<LuckRewardInfo>();
		for (int i = 0; i < luckRewardData.Count; i++)
		{
			var data = luckRewardData[i] as Hashtable;
			LuckRewardInfo rewardInfo = new LuckRewardInfo();
			rewardInfo.LoadData(data);
			luckRewards.Add(rewardInfo);
		}


		// Only the first achievement ID in this list is ever shown below.
		ArrayList achievements = GetArraylist(resultData, "achievement");

		yield return dropController.DoAnim(questRewardInfo, MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestDrops);

		if(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestDrops.Count == 0)
		{
			NoDropIcon.SetActive(true);
		}
		// Reset before the dialog opens, because TapCheck only ever sets it to true; a stale true
		// would let the wait below pass at once.
		isTapOK = false;

		if (achievements.Count != 0)
		{
			// Convert.ToInt32 accepts whatever numeric type the parser boxed, for example a long,
			// as long as the value fits in an int.
			int achievementData = System.Convert.ToInt32(achievements[0]);
			var achievement = MonoSingleton<WebModelData>.GetInstance.MasterData.Achievements.GetAchievementFromID(achievementData);
			string achievementName = achievement.achievement;
			DialogManager.OpenDialog_OK(string.Format(Localization.Get("BattleResult_Degree"), achievementName), TapCheck, true);
			while (!isTapOK)
			{
				yield return null;
			}
		}

		// The player must tap Next before the drop panel is hidden.
		yield return StartCoroutine(WaitForNExtTap_IE());


		dropController.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.2f);

		// Both reward lists are built once above and passed to Initialize and DoAnim alike.
		subMissionController.Initialize(missionRewards, luckRewards);
		subMissionController.gameObject.SetActive(true);

		yield return subMissionController.DoAnim(missionRewards, luckRewards);

		yield return StartCoroutine(WaitForNExtTap_IE());

			subMissionController.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.2f);

			int heroMedalCount = questRewardInfo.point;

			// The cast unboxes, so add_base_pt must be present and stored as a long; it is then
			// narrowed to int for HeroPointController.
			long addBasePointData = (long)resultData["add_base_pt"];
			heroPointController.Initialize(heroMedalCount, (int)addBasePointData);
			heroPointController.gameObject.SetActive(true);

			yield return new WaitForSeconds(1f);

			yield return StartCoroutine(heroPointController.Play_Animation());

		// Rewards are merged into the user's data only after every animation has played.
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeRewardData(resultData);

		// A copy of the member list is iterated, so the loop does not walk the model's own list
		// while dialogs are open.
		List<PlayerInfoModel> lists = new List<PlayerInfoModel>(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.memberData);

		string ViewID = string.Empty;

		if(SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
		{

			// With party members, each member the user does not follow gets a follow dialog, one
			// at a time; with no members, only the first selected support is offered.
			if(lists.Count != 0)
			{
				foreach(var memberData in lists)
				{
					ViewID = memberData.view_id;
					if(!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsFollowing(ViewID) )
					{
						isTapOK = false;
						UserFriendModel friendModel = UserFriendModel.GenerateFromPlayerInfo(memberData, MonoSingleton<WebModelData>.GetInstance.UserInfos.FollowingState(ViewID) );
						FriendPopUp(friendModel);
						// Any of the three callbacks that FriendPopUp wires to TapCheck ends this
						// wait.
						while(!isTapOK)
						{
							yield return null;
						}
					}
				}
				
			}else{
				if(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Count != 0)
				{
					ViewID = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports [0].view_id;
					if(!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsFollowing(ViewID))
					{
						UserFriendModel friendModel = UserFriendModel.GenerateFromPlayerInfo(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports [0], MonoSingleton<WebModelData>.GetInstance.UserInfos.FollowingState(ViewID) );
						FriendPopUp(friendModel);
						// This branch waits on the friend dialog's open state instead of isTapOK,
						// and it does not reset isTapOK.
						while(MonoSingleton<DialogManager>.GetInstance.FriendDialog.IsOpen)
						{
							yield return null;
						}
					}
				}
			}
		}

		yield return StartCoroutine(WaitForNExtTap_IE());

		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();
		End();
	}

	/// <summary>
	/// Dialog callback that releases the isTapOK waits in DoAnim_IE.
	/// </summary>
	private void TapCheck()
	{
		isTapOK = true;
	}

	bool tappedNext;
	private bool isTapOK;

	// タップを取る
	private IEnumerator WaitForNExtTap_IE()
	{
		// Cleared on entry, so a tap made before this wait began is not counted.
		tappedNext = false;
		while (!tappedNext)
		{
			yield return null;
		}
	}

	// Updateはしないです。こっちでタップしたことにしてあげます。
	public void OnTap_Next()
	{
		// Wired from the UI; it only raises the flag, and the waiting coroutine reacts on its next
		// frame.
		tappedNext = true;
	}

	private void End()
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();
		StartCoroutine(End_IE());
	}

	private void FriendPopUp(UserFriendModel friendModel)
	{
		string template = Localization.Get("Dialog_Follow_Description");
		string reqest_text = string.Format(template, friendModel.user.nickname);

		// TapCheck is passed for all three callbacks, so every way of closing the dialog ends the
		// wait in DoAnim_IE.
		DialogManager.OpenDialog_Friend(friendModel, reqest_text, TapCheck, TapCheck, DialogFriendController.RequestType.Follow, TapCheck);
	}

	private IEnumerator End_IE()
	{
		// A logged-in user first finishes any pending tutorial step and then goes to
		// RefreshAPIScene, but only if WorldManager is ready; otherwise this coroutine ends
		// without loading a scene.
		if (MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
		{
			if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
			{
				yield return SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
			}

			if (MonoSingleton<WorldManager>.GetInstance.IsReady)
			{
				WorldManager.LoadLevel("RefreshAPIScene");
			}

		}
		else
		{
			WorldManager.LoadLevel("TopScene");
		}

	}
}
