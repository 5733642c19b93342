/*
 * End-to-end tests of the gacha, the stamina refill, the hero point exchange, the orb purchase and
 * the shop's other dialogs, all driven through the same dialog controllers the player taps. The
 * Draw helper runs a full draw and dismisses whatever appears until a given condition holds or the
 * draw stops running. When a test changes user state by hand, it changes the server row through
 * EditUser and the local UserInfos together, so later requests and local checks see the same
 * values. The store's paying switch is static and is reset in a finally block, so each test starts
 * with purchases declined.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Items = Models.MasterData_Item.Items;
using Menu = UIMenuDefinitions.Menu;

namespace Game.Tests
{
	/// <summary>
	/// Gacha, shop, stamina, hero point exchange and orb purchase (jobs 14, 15, 25, 26). The new user
	/// holds 50 orbs; gacha 1 draws cards, 5 orbs a draw or 50 for ten with 1000 coins as bonus;
	/// ten draws clear challenge 5 (master.json).
	/// </summary>
	public class ShopTests
	{
		static UserInfos User
		{
			get { return WebModelData.GetInstance.UserInfos; }
		}

		static DialogManager Dialogs
		{
			get { return DialogManager.GetInstance; }
		}

		static bool Shows(ADialog dialog)
		{
			// A dialog that is fading out still counts as open, so it is excluded here and will
			// not be tapped twice.
			return dialog.IsOpen && !dialog.IsClosing;
		}

		/// <summary>Draws as the player does (price button, YES), tapping through cut-ins, details and notices until done.</summary>
		internal static void Draw(MainUI_GachaController gacha, int drawCount, Func<bool> done = null)
		{
			// Picks gacha 1's price button for the requested draw count, even when that button is
			// disabled, so refused draws can be tried.
			gacha.GachaEntries.First(e => e.Gacha.gacha_id == 1).Buttons.First(b => b.Model.draw_count == drawCount).OnTap();
			Dialogs.YESNOController.OnTap_YES();
			// Each pass handles at most one thing: the done check first, then the card detail,
			// then OK, then challenge notices, and otherwise a screen tap that skips cut-ins.
			Started.Until(() =>
			{
				if (done != null && done())
					return true;
				if (Shows(Dialogs.CardDetailController))
					DialogManager.CloseDialog_CardDetails();
				else if (Shows(Dialogs.OKController))
					Dialogs.OKController.OnTap_OK();
				else if (Shows(Dialogs.NotificationChallengeController))
					Dialogs.NotificationChallengeController.OnTap_OK();
				else
					Input.Tap(Vector2.zero);
				// When a done condition is given, only that condition ends the wait; otherwise the
				// wait ends once the gacha stops executing.
				return done == null && !gacha.IsExecutingGacha;
			}, "the draw ends", 10000);
		}

		/// <summary>Hero points earned elsewhere (selling, quests), on both sides.</summary>
		static void GrantHeroPoints(Started game, int points)
		{
			// Sets the hero point row's count on the server and in the local model to the same
			// value, so both sides agree.
			game.Server.EditUser(User.view_id, state => state["item"].AsArray().First(row => (int)row["id"] == (int)Items.HeroPoint)["num"] = points);
			User.SetItemCount(Items.HeroPoint, points);
		}

		[Fact]
		public void ATenDrawAddsTheCardsTakesTheOrbsAndShowsTheResults()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var gacha = Started.OpenMenu<MainUI_GachaController>(Menu.Gasha);
				int cards = User.card.Count;

				// Answering NO to the first prompt checks its text without drawing; Draw then taps
				// the button again.
				gacha.GachaEntries[0].Buttons.First(b => b.Model.draw_count == 10).OnTap();
				Assert.Equal("Draw 10 for 50 Orbs?", Dialogs.YESNOController.Content.text);
				Dialogs.YESNOController.OnTap_NO();
				Draw(gacha, 10);

				Assert.Equal(cards + 10, User.card.Count);
				// 50 orbs minus the ten-draw price of 50 leaves 0.
				Assert.Equal(0, User.GetTotalPurchaseItemCount());
				// 11000 coins is the user's 10000 plus the ten-draw bonus of 1000.
				Assert.Equal(11000, User.GetItemCount(Items.InGameCurrency));
				// The result menu stays loaded after the draw and is reached through its event
				// listener.
				var results = (MainUI_GachaResultController)UIMenuManager.GetInstance.GetLoadedUIMenu(Menu.GashaResult).MenuEventListener;
				Assert.Equal(10, results.Holder.GetComponentsInChildren<MainUI_GachaResultEntry>().Length);
				Assert.True(SoundManager.PlayingBGMNameCheck("5"));

				// The orbs are spent: the prices are off, and the server refuses a draw anyway.
				Assert.All(gacha.GachaEntries[0].Buttons, b => Assert.False(b.Button.interactable));
				// Draw still taps the disabled button and YES, so the request reaches the server,
				// which answers with NotEnoughItems, and no card is added.
				Draw(gacha, 1);
				Assert.Equal(cards + 10, User.card.Count);
				Assert.Contains(game.Server.RequestLog, line => line.Contains("gacha/draw") && line.EndsWith("res=" + GameServer.ResultCodes.NotEnoughItems));
			}
		}

		[Fact]
		public void AFullCardBoxRefusesADraw()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var gacha = Started.OpenMenu<MainUI_GachaController>(Menu.Gasha);
				// The box limit is set one below the cards already held, so the client refuses the
				// draw before any request is sent.
				User.SetItemCount(Items.CardInventoryMax, User.card.Count - 1);
				// The done condition stops Draw at the OK dialog instead of dismissing it.
				Draw(gacha, 1, () => Shows(Dialogs.OKController));
				Assert.Equal(Localization.Get("ERROR_CARD_MAX_COUNT"), Dialogs.OKController.Content.text);
				Assert.DoesNotContain(game.Server.RequestLog, line => line.Contains("gacha/draw"));
			}
		}

		[Fact]
		public void StaminaIsRefilledToMaxForAnOrbAndRefusedWhenFull()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var shop = Started.OpenMenu<MainUI_ShopController>(Menu.Shop);
				shop.OnTap_RecoverStamina();
				Started.Until(() => Shows(Dialogs.StaminaController), "the stamina dialog opens");
				// Stamina starts full, so the refill is refused with a dialog, and no orb is
				// spent.
				Dialogs.StaminaController.OnClick_YES();
				Assert.Equal(Localization.Get("ERROR_MSG_STAMINA_ALREADY_FULL"), Dialogs.OKController.Content.text);
				Dialogs.OKController.OnTap_OK();

				// Stamina spent on quests, on both sides.
				game.Server.EditUser(User.view_id, state => state["stamina"] = 10);
				User.SetStamina(10);
				Dialogs.StaminaController.OnClick_YES();
				// The wait needs both the stamina dialog closed and the OK dialog shown.
				Started.Until(() => !Dialogs.StaminaController.IsOpen && Shows(Dialogs.OKController), "the refill is told");
				Assert.Equal(User.max_stamina, User.stamina);
				// 50 orbs minus 1 for the refill leaves 49.
				Assert.Equal(49, User.GetTotalPurchaseItemCount());
				Assert.Equal(Localization.Get("StaminaShop_Success"), Dialogs.OKController.Content.text);
			}
		}

		[Fact]
		public void AnExchangeTakesHeroPointsAndGivesTheObjectUpToItsMaxCount()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				GrantHeroPoints(game, 40);
				Started.OpenMenu<MainUI_ShopController>(Menu.Shop).OnTap_ExchangePoint();
				var exchange = Started.Shown<MainUI_ExchangePointController>(Menu.ExchangePoint);
				// Returns null once an entry is hidden; only active entries that have a model
				// count.
				Func<int, UIExchangePointEntry> entry = shopId => UnityEngine.Object.FindObjectsOfType<UIExchangePointEntry>().FirstOrDefault(e => e.isActiveAndEnabled && e.Model != null && e.Model.shopID == shopId);
				Action<int> exchangeOnce = shopId =>
				{
					entry(shopId).OnTap();
					Dialogs.ConfirmRewardController.OnTap_YES();
					Started.Until(() => Shows(Dialogs.OKController), "the exchange is told");
					Dialogs.OKController.OnTap_OK();
				};

				// A lesson slot (5 points, twice at most): the item tab shows first.
				exchangeOnce(502);
				Assert.Equal(2, User.GetItemCount(Items.TicketLessonSlot));
				Assert.Equal(35, User.GetFreeGachaPoints());
				exchangeOnce(502);
				// The second exchange reaches the slot's limit of 2, so its entry is hidden.
				Assert.Null(entry(502));

				// Cleo, Festival Star, for 30 points, on the character tab.
				exchange.OnTapCategoryForCharacter();
				// 35 - 5 = 30 points, and the character costs all 30, which leaves 0.
				exchangeOnce(301);
				Assert.Contains(User.card, c => c.card_id == 1007);
				Assert.Equal(0, User.GetFreeGachaPoints());
			}
		}

		[Fact]
		public void AnExchangeAtItsLimitOnTheServerIsRefusedAndHidden()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				GrantHeroPoints(game, 40);
				var exchange = Started.OpenMenu<MainUI_ExchangePointController>(Menu.ExchangePoint);
				Func<UIExchangePointEntry> slot = () => UnityEngine.Object.FindObjectsOfType<UIExchangePointEntry>().FirstOrDefault(e => e.isActiveAndEnabled && e.Model != null && e.Model.shopID == 502);
				// Two exchanges reach the slot's limit, both on the server and in the count kept
				// on the device.
				for (int i = 0; i < 2; i++)
				{
					slot().OnTap();
					Dialogs.ConfirmRewardController.OnTap_YES();
					Started.Until(() => Shows(Dialogs.OKController), "the exchange is told");
					Dialogs.OKController.OnTap_OK();
				}
				// The count kept on the device is lost (a new install): the server still counts.
				PlayerPrefsHelper.SetLimitExchangeItem(502, 0);
				exchange.OnMenuActivate();
				slot().OnTap();
				Dialogs.ConfirmRewardController.OnTap_YES();
				Started.Until(() => Shows(Dialogs.OKController), "the refusal is told");
				Assert.Equal(Localization.Get("Shop_ExchangePoint_Dialog_AlreadyLimit"), Dialogs.OKController.Content.text);
				// The refusal writes the server's count of 2 back to the device.
				Assert.Equal(2, PlayerPrefsHelper.GetLimitExchangeItem(502));
				Assert.Null(slot());
				// 40 minus two exchanges of 5 leaves 30; the refused third exchange takes nothing.
				Assert.Equal(30, User.GetFreeGachaPoints());
			}
		}

		[Fact]
		public void AnOrbPurchaseTheStoreDoesNotPayShowsTheFailureAndGivesNothing()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				var shop = Started.OpenMenu<MainUI_ShopController>(Menu.Shop);
				int finished = 0;
				// Counts how many times the shop reports that an action has finished; a declined
				// purchase must report it exactly once.
				Dialogs.ShopController.OnShopActionFinished += () => finished++;
				shop.OnTap_PurchaseOrb();
				// The shop asks for the birthday once.
				Assert.True(Dialogs.AgeConfirmationController.IsOpen);
				Dialogs.AgeConfirmationController.BirthdayInput.text = "20000101";
				// Entering a birthday on the age check opens the shop dialog.
				Dialogs.AgeConfirmationController.OnTap_YES_Play();
				Assert.True(Shows(Dialogs.ShopController));

				// PaysPurchases is false, so the store declines this purchase and nothing is sent
				// to the server.
				Dialogs.ShopController.Buy("orbs_5");
				Started.Until(() => Shows(Dialogs.OKController), "the store's refusal is told");
				Assert.Equal(Localization.Get("ERROR_IAP_PAYMENT_DECLINED"), Dialogs.OKController.Content.text);
				// The orbs stay at the new user's 50.
				Assert.Equal(50, User.GetTotalPurchaseItemCount());
				Assert.Equal(1, finished);
				Assert.DoesNotContain(game.Server.RequestLog, line => line.Contains("shop/purchase"));
			}
		}

		[Fact]
		public void TheContractPageAndTheOptionsOpenAsDialogs()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				Started.OpenMenu<MainUI_ShopController>(Menu.Shop).OnTap_Contract();
				string url = GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS;
				Assert.True(Dialogs.WebViewController.IsOpen);
				Assert.Equal(Localization.Get("WebView_Title_Contract"), Dialogs.WebViewController.TitleText.text);
				Assert.Equal(url, Dialogs.WebViewController.WebViews[url].LoadedURL);
				Assert.True(Dialogs.WebViewController.WebViews[url].IsShown);
				Dialogs.WebViewController.OnTapCLOSE();
				Assert.False(Dialogs.WebViewController.WebViews[url].IsShown);

				DialogManager.OpenDialog_Option();
				int quality = QualitySettings.GetQualityLevel();
				// Plus and minus each move the quality level by one step.
				Dialogs.OptionController.OnClickPlus();
				Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
				Dialogs.OptionController.OnClickMinus();
				Assert.Equal(quality, QualitySettings.GetQualityLevel());
			}
		}

		[Fact]
		public void AnOrbPurchaseThePaidStoreConfirmsGivesTheOrbs()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				// With a birthday already stored, the shop dialog is opened directly.
				PlayerPrefsHelper.SetBirthday("20000101");
				DialogManager.OpenDialog_Shop();
				// This flag is static; the finally block resets it so that later tests see
				// declined purchases.
				UnityPurchasing.PaysPurchases = true;
				try
				{
					Dialogs.ShopController.Buy("orbs_50");
					Started.Until(() => Shows(Dialogs.OKController), "the purchase is told");
				}
				finally
				{
					UnityPurchasing.PaysPurchases = false;
				}
				Assert.Equal("You bought 50 orbs.", Dialogs.OKController.Content.text);
				Assert.Equal(50, User.GetItemCount(Items.PaidPurchaseItem));
				Assert.Equal(980, PlayerPrefsHelper.GetMonthlyExpenses());
				// Once the purchase has been reported, the shop is no longer processing.
				Assert.False(Dialogs.ShopController.IsInProcess);
			}
		}
	}
}
