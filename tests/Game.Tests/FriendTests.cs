using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Models;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

namespace Game.Tests
{
	/// <summary>
	/// Friends, supports, user name and title, challenges and presents (jobs 14, 27, 28, 31). The
	/// other players are made on the server as a client makes an account (user/create).
	/// </summary>
	public class FriendTests
	{
		/// <summary>
		/// This reads the WebModelData singleton on every access instead of caching it, so
		/// assertions see the model as it stands after each server reply.
		/// </summary>
		static UserInfos User
		{
			get { return WebModelData.GetInstance.UserInfos; }
		}

		static DialogManager Dialogs
		{
			get { return DialogManager.GetInstance; }
		}

		/// <summary>Another player's account on the server; answers their view id.</summary>
		static string NewPlayer(Started game, string name)
		{
			// The blocking .Result calls make the account exist on the server before this returns.
			// Each call gets a new random uuid, so two calls with the same name still make two
			// accounts.
			using (var client = new HttpClient())
			{
				var body = new StringContent(new JsonObject { ["name"] = name, ["uuid"] = Guid.NewGuid().ToString() }.ToJsonString(), Encoding.UTF8);
				string reply = client.PostAsync(game.Server.BaseUrl + "api/user/create", body).Result.Content.ReadAsStringAsync().Result;
				return (string)JsonNode.Parse(reply)["view_id"];
			}
		}

		/// <summary>The players a friend list shows.</summary>
		static UIFriendListEntry[] Listed(MainUI_FriendListController list)
		{
			// Only entries that are active, bound to a model and inside the given list controller
			// count. Idle pooled entries and entries of another list are skipped, so an empty list
			// really yields zero.
			return UnityEngine.Object.FindObjectsOfType<UIFriendListEntry>().Where(e => e.isActiveAndEnabled && e.Model != null && e.GetComponentInParent<MainUI_FriendListController>() == list).ToArray();
		}

		/// <summary>
		/// This returns the FriendList controller once that menu is current and not busy, ready for
		/// Listed. For example, Search(rival) on a server with one other player lists just that
		/// player.
		/// </summary>
		internal static MainUI_FriendListController Search(string viewId)
		{
			Started.OpenMenu<MainUI_FriendController>(Menu.Friend).OnTap_SearchUser();
			Dialogs.SearchUserController.IDInput.text = viewId;
			Dialogs.SearchUserController.OnTap_Search();
			return Started.Shown<MainUI_FriendListController>(Menu.FriendList);
		}

		[Fact]
		public void AFoundPlayerIsFollowedThenUnfollowedFromTheFollowList()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				string rival = NewPlayer(game, "Rival");
				UIFriendListEntry found = Listed(Search(rival)).Single();
				Assert.Equal("Rival", found.NameText.text);
				Assert.Equal(1001, found.CardEntry.Card.card_id);

				// Tapping a found player asks to follow them. YES sends the follow and brings the
				// Friend menu back.
				found.OnTap();
				Assert.Equal("Follow Rival?", Dialogs.FriendController.Content.text);
				Dialogs.FriendController.OnTap_YES();
				var friends = Started.Shown<MainUI_FriendController>(Menu.Friend);
				Assert.Equal(UserFriendModel.UserState.Follow, User.friend.Single().GetUserState);
				Assert.Equal("1 / 21", friends.FollowListText.text);
				// Following someone advances the challenge with id 3 to a count of 1.
				Assert.Equal(1, User.GetDoingChallengeForID(3).count);

				friends.OnTap_FollowList();
				var follows = Started.Shown<MainUI_FriendListController>(Menu.FriendList);
				Listed(follows).Single().OnTap();
				Dialogs.FriendController.OnTap_YES();
				// The dialog closing marks the end of the unfollow, so the emptiness checks run
				// only after it.
				Started.Until(() => !Dialogs.FriendController.IsOpen, "the unfollow is done");
				Assert.Empty(User.friend);
				Assert.Empty(Listed(follows));
			}
		}

		[Fact]
		public void AnUnknownIdIsNotFoundAndTheSearchStaysOpen()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				Started.OpenMenu<MainUI_FriendController>(Menu.Friend).OnTap_SearchUser();
				// On a fresh server this id matches no one. The not-found notice opens over the
				// search dialog, which stays open, and the Friend menu stays current.
				Dialogs.SearchUserController.IDInput.text = "123";
				Dialogs.SearchUserController.OnTap_Search();
				Started.Until(() => Dialogs.OKController.IsOpen, "the notice opens");
				Assert.Equal(Localization.Get("Dialog_UserSearch_NotFound"), Dialogs.OKController.Content.text);
				Assert.True(Dialogs.SearchUserController.IsOpen);
				Assert.Equal(Menu.Friend, UIMenuManager.GetInstance.CurrentMenu.MenuType);
			}
		}

		[Fact]
		public void TheSupportListOffersOtherPlayersAndATapPicksOne()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				string rival = NewPlayer(game, "Rival");
				// The quest is chosen before the menu opens. The wait then holds until exactly one
				// support, the rival, is listed.
				WebModelData.GetInstance.CurrentQuestModel.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(101);
				UIMenuManager.GetInstance.OpenMenu(Menu.SupportSelection);
				MainUI_SupportSelectionController supports = null;
				Started.Until(() => (supports = UnityEngine.Object.FindObjectOfType<MainUI_SupportSelectionController>()) != null && supports.Supports.Count == 1, "the supports are listed");
				supports.OnTap_SupportEntry(supports.Supports[0]);
				Assert.Equal(rival, WebModelData.GetInstance.CurrentQuestModel.SelectedSupports.Single().view_id);
			}
		}

		[Fact]
		public void RenamingAndAChangedTitleShowOnTheUserStatus()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var status = Started.OpenMenu<MainUI_UserStatusController>(Menu.UserStatus);
				status.OnTap_ChangeName();
				var rename = Started.Shown<MainUI_UserNameChangeController>(Menu.UserNameChange);
				// An empty name raises an error notice. It must be dismissed before the next
				// attempt.
				rename.OnValueChanged("");
				rename.OnTAP_OK();
				Assert.Equal(Localization.Get("ERROR_MSG_USERNAME_EMPTY"), Dialogs.OKController.Content.text);
				Dialogs.OKController.OnTap_OK();
				// The stored and shown name is "Hero", so the trailing emoji is dropped.
				rename.OnValueChanged("Hero\U0001F600");
				rename.OnTAP_OK();
				Started.Shown<MainUI_UserStatusController>(Menu.UserStatus);
				Assert.Equal("Hero", User.nickname);
				Assert.Equal("Hero", status.NameText.text);

				status.OnTap_ChangeTitle();
				EngineLoop.RunSeconds(0.3f);
				// pick taps the active title entry with the given id. The picks are id 1 for the
				// first part, id 1 for the conjunction and id 2 for the last achievement, which
				// gives the title { 1, 1, 2 } shown as "Brave and Swift".
				Action<int> pick = id => UnityEngine.Object.FindObjectsOfType<UIChangeUserTitleEntry>().Single(e => e.isActiveAndEnabled && e.Model != null && e.Model.id == id).OnTap();
				pick(1);
				status.TitleWindow.OnTap_Conjunction();
				pick(1);
				status.TitleWindow.OnTap_LastAchievement();
				pick(2);
				status.TitleWindow.OnTap_OK();
				Started.Until(() => !status.TitleWindow.gameObject.activeSelf, "the title window closes");
				Assert.Equal(new[] { 1, 1, 2 }, User.title);
				Assert.Equal("Brave and Swift", status.TitleText.text);
				Assert.Contains(game.Server.RequestLog, line => line.Contains("user/name -> 200 res=0"));
			}
		}

		[Fact]
		public void AClearedChallengeIsToldListedAndItsRewardWaitsInThePresentBox()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var gacha = Started.OpenMenu<MainUI_GachaController>(Menu.Gasha);
				// Ten draws are made until the challenge notice opens; the notice names the
				// cleared challenge and its reward.
				ShopTests.Draw(gacha, 10, () => Dialogs.NotificationChallengeController.IsOpen);
				Assert.Equal("Summoner", Dialogs.NotificationChallengeController.ChallengeName.text);
				Assert.Equal("Coins × 1000", Dialogs.NotificationChallengeController.RewardText.text);

				var challenges = Started.OpenMenu<MainUI_ChallengeController>(Menu.Challenge);
				Assert.True(challenges.Entries.Single(e => e.Model.challenge_id == 5).IsCleared);
				Assert.False(challenges.Entries.Single(e => e.Model.challenge_id == 6).IsCleared);

				// The first login's challenge and this one sent their rewards as presents.
				var presents = Started.OpenMenu<MainUI_PresentController>(Menu.Present);
				// The entries load after the menu shows, so the test waits for both. The newest
				// present, Summoner, comes first.
				Started.Until(() => presents.Entries.Count == 2, "the presents are listed");
				Assert.Equal(new[] { "Summoner", "First login" }, presents.Entries.Select(e => e.title.text));
				// Either 59 or 60 days left is accepted for the new present.
				Assert.Matches("^(59|60) days left$", presents.Entries[0].time.text);
				Assert.Equal(2, User.present.total);
			}
		}
	}
}
