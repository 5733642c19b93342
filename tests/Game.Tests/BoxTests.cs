using System.Collections.Generic;
using System.Linq;
using Models;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;
using Sorts = CardInventory_Sort.Sorts;

namespace Game.Tests
{
	/// <summary>
	/// The card and gadget box (jobs 18, 19, 23, 24): list, sort and filter, sell, box extension,
	/// collection and details. The new user holds cards 1001, 1002, 1003 (in the deck), 1005, 1004,
	/// 1006 and gadgets 2001 (until the deck-edit tutorial equips it), 2002 (in the deck), 2003;
	/// master.json gives their stats and prices.
	/// </summary>
	public class BoxTests
	{
		static WebModelData Data
		{
			get { return WebModelData.GetInstance; }
		}

		static DialogManager Dialogs
		{
			get { return Started.Find<DialogManager>(); }
		}

		/// <summary>
		/// To MainScene (Started.ToMainScene). The box's list, sort and filter are the game's own
		/// statics, kept from one test to the next: each test starts from the defaults.
		/// </summary>
		static void ToMainScene()
		{
			Started.ToMainScene();
			MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Card);
			MainUI_CardEntryContainer.CardSort.SetSort(CardInventory_Sort.DefaultSort);
			MainUI_GadgetEntryContainer.GadgetSort.SetSort(GadgetInventory_Sort.DefaultSort);
		}

		static T Open<T>(Menu menu) where T : AUIMenuEventListener
		{
			return Started.OpenMenu<T>(menu);
		}

		static T Shown<T>(Menu menu) where T : AUIMenuEventListener
		{
			return Started.Shown<T>(menu);
		}

		/// <summary>The master ids of the entries a list shows, in order.</summary>
		static List<int> Shown(ACardListController list)
		{
			return list.cardEntries.Where(e => e.transform.parent == list.Holder).Select(e => e.Card.card_id).ToList();
		}

		static List<int> Shown(AGadgetListController list)
		{
			return list.gadgetEntries.Where(e => e.transform.parent == list.Holder).Select(e => e.Gadget.gadget_id).ToList();
		}

		static UICardEntry Entry(ACardListController list, int cardId)
		{
			return list.cardEntries.First(e => e.Card.card_id == cardId);
		}

		static UIGadgetEntry Entry(AGadgetListController list, int gadgetId)
		{
			return list.gadgetEntries.First(e => e.Gadget.gadget_id == gadgetId);
		}

		/// <summary>The list's sort button opens SortCard; edit runs there, then its confirm.</summary>
		static void SortCards(MainUI_InventoryController inventory, System.Action<MainUI_CardSortController> edit)
		{
			inventory.CardInventory.SortButtonController.OnTap_Sort();
			MainUI_CardSortController sort = Shown<MainUI_CardSortController>(Menu.SortCard);
			edit(sort);
			sort.OnTap_Confirm();
			Shown<MainUI_InventoryController>(inventory is MainUI_SellController ? Menu.Sell : Menu.Inventory);
		}

		static int Item(MasterData_Item.Items item)
		{
			return Data.UserInfos.GetItemCount(item);
		}

		/// <summary>A tap on the object: its click, as the event system sends it.</summary>
		static void Tap(Component clicked)
		{
			UnityEngine.EventSystems.ExecuteEvents.Execute(clicked.gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
		}

		/// <summary>The sell button; runs until the rarity confirm is shown.</summary>
		static MainUI_SellRarityConfirmController Sell(MainUI_SellController sell)
		{
			sell.OnTap_Sell();
			return Shown<MainUI_SellRarityConfirmController>(Menu.SellRarityConfirm);
		}

		/// <summary>Runs until the server has answered that many object/sale requests and the client has read the last.</summary>
		static void UntilSold(Started game, MainUI_SellController sell, int requests)
		{
			Started.Until(() => game.Server.RequestLog.Count(line => line.Contains("/api/object/sale")) == requests
				&& !sell.SellAPIController.IsProcessingRequest && !DialogManager.HasAnyDialogOpen(), "the sale is answered");
			Shown<MainUI_SellController>(Menu.Sell);
		}

		[Fact]
		public void TheInventorySortsByEachKeyWithItsTieBreakAndFiltersByElementAndType()
		{
			using (var game = new Started())
			{
				ToMainScene();
				var inventory = Open<MainUI_InventoryController>(Menu.Inventory);
				Assert.Equal("6/50", inventory.CardInventory.CounterController.CounterText.text);
				// By element (the default), ascending; equal elements by character, then card.
				Assert.Equal(new[] { 1001, 1005, 1002, 1003, 1004, 1006 }, Shown(inventory.CardInventory));

				// The other keys descending; all cards are level 1 with luck 0, so those two give the plain
				// character-then-card order.
				var expected = new Dictionary<Sorts, int[]>
				{
					{ Sorts.Level, new[] { 1001, 1005, 1002, 1006, 1003, 1004 } },
					{ Sorts.LUCK, new[] { 1001, 1005, 1002, 1006, 1003, 1004 } },
					{ Sorts.Rarity, new[] { 1005, 1006, 1003, 1004, 1002, 1001 } },
					{ Sorts.HP, new[] { 1006, 1005, 1002, 1004, 1003, 1001 } },
					{ Sorts.ATK, new[] { 1005, 1006, 1003, 1004, 1001, 1002 } },
					{ Sorts.DEF, new[] { 1006, 1005, 1002, 1003, 1004, 1001 } },
					{ Sorts.SP, new[] { 1004, 1005, 1006, 1003, 1001, 1002 } },
					{ Sorts.Date, new[] { 1006, 1004, 1005, 1003, 1002, 1001 } },
					{ Sorts.Element, new[] { 1001, 1005, 1002, 1003, 1004, 1006 } },
				};
				foreach (KeyValuePair<Sorts, int[]> sort in expected)
				{
					SortCards(inventory, menu => menu.OnTap_Sort(sort.Key));
					Assert.Equal(sort.Value, Shown(inventory.CardInventory));
				}

				// Water and Dark only (elementFilter & 1 << element_id), then not the Attack type either.
				SortCards(inventory, menu =>
				{
					menu.OnToggle_Element(ApiConstants.CardElements.Fire, false);
					menu.OnToggle_Element(ApiConstants.CardElements.Wind, false);
					menu.OnToggle_Element(ApiConstants.CardElements.Light, false);
				});
				Assert.Equal(new[] { 1005, 1002, 1006 }, Shown(inventory.CardInventory));
				Assert.Equal(int.MaxValue & ~(1 << 1 | 1 << 3 | 1 << 4), MainUI_CardEntryContainer.CardFilter.elementFilter);
				SortCards(inventory, menu => menu.OnToggle_Type(ApiConstants.CardTypes.Attack, false));
				Assert.Equal(new[] { 1002, 1006 }, Shown(inventory.CardInventory));
				// A cancelled edit changes nothing; Clear goes back to all cards by element.
				inventory.CardInventory.SortButtonController.OnTap_Sort();
				Shown<MainUI_CardSortController>(Menu.SortCard).OnTap_Sort(Sorts.HP);
				Shown<MainUI_CardSortController>(Menu.SortCard).OnTap_Cancel();
				Shown<MainUI_InventoryController>(Menu.Inventory);
				Assert.Equal(new[] { 1002, 1006 }, Shown(inventory.CardInventory));
				SortCards(inventory, menu => menu.OnTap_Clear());
				Assert.Equal(new[] { 1001, 1005, 1002, 1003, 1004, 1006 }, Shown(inventory.CardInventory));

				// The switch shows the gadgets, by level then gadget id; SortGadget sorts them by rarity.
				inventory.OnTap_InventorySwitch();
				Started.Until(() => !inventory.IsInTransition, "the gadget list is shown");
				Assert.Equal("3/50", inventory.GadgetInventory.CounterController.CounterText.text);
				Assert.Equal(new[] { 2001, 2002, 2003 }, Shown(inventory.GadgetInventory));
				inventory.GadgetInventory.SortButtonController.OnTap_Sort();
				var gadgetSort = Shown<MainUI_GadgetSortController>(Menu.SortGadget);
				gadgetSort.OnTap_Sort(GadgetInventory_Sort.Sorts.Rarity);
				gadgetSort.OnTap_Confirm();
				Shown<MainUI_InventoryController>(Menu.Inventory);
				Assert.Equal(new[] { 2003, 2002, 2001 }, Shown(inventory.GadgetInventory));
			}
		}

		[Fact]
		public void FavouritingInTheDetailsMarksTheEntry()
		{
			using (var game = new Started())
			{
				ToMainScene();
				var inventory = Open<MainUI_InventoryController>(Menu.Inventory);
				UICardEntry entry = Entry(inventory.CardInventory, 1005);
				entry.OnLongPress();
				DialogCardDetailController details = Dialogs.CardDetailController;
				Started.Until(() => details.IsOpen, "the card details open");
				Assert.Equal("Aria", details.CardName.text);
				Assert.Equal("Tide Dancer", details.CardAlias.text);
				Assert.Equal("200", details.HP.text);
				Assert.False(details.FavoriteToggle.isOn);

				Tap(details.FavoriteToggle);
				Assert.True(details.FavoriteToggle.isOn);
				Assert.True(entry.Card.IsFavorite);
				Assert.True(entry.FavoriteIcon.activeSelf);
				details.CloseOrShowUI();
				Started.Until(() => !details.IsOpen, "the card details close");

				// The gadget twin, from the gadget list.
				inventory.OnTap_InventorySwitch();
				Started.Until(() => !inventory.IsInTransition, "the gadget list is shown");
				UIGadgetEntry gadget = Entry(inventory.GadgetInventory, 2003);
				gadget.OnLongPress();
				DialogGadgetDetailController gadgetDetails = Dialogs.GadgetDetailController;
				Started.Until(() => gadgetDetails.IsOpen, "the gadget details open");
				Assert.Equal("Wind Boots", gadgetDetails.CardName.text);
				Tap(gadgetDetails.FavoriteToggle);
				Assert.True(gadget.Gadget.IsFavorite);
				Assert.True(gadget.FavoriteIcon.activeSelf);
			}
		}
		[Fact]
		public void SellingTwoCardsRemovesThemAndPaysTheirPrice()
		{
			using (var game = new Started())
			{
				ToMainScene();
				var sell = Open<MainUI_SellController>(Menu.Sell);
				// Deck cards are shown locked.
				Assert.True(Entry(sell.CardInventory, 1001).Lock_InDeck.activeSelf);
				Assert.False(Entry(sell.CardInventory, 1004).Lock_InDeck.activeSelf);

				Entry(sell.CardInventory, 1004).OnTap();
				Entry(sell.CardInventory, 1006).OnTap();
				Assert.Equal("2 / 3", sell.SelectedCardCountText.text);
				Assert.Equal("1500", sell.SellValueText.text);
				Assert.Equal("15", sell.SellHeroPointText.text);

				MainUI_SellRarityConfirmController confirm = Sell(sell);
				// Rarity 3 and 4: the confirm says so.
				Assert.True(confirm.rarity_confirum_txt.activeSelf);
				confirm.OnTap_Confirm();
				UntilSold(game, sell, 1);

				Assert.True(sell.SellAPIController.Success);
				Assert.Equal(new[] { 1001, 1005, 1002, 1003 }, Shown(sell.CardInventory));
				Assert.Equal(10000 + 1500, Item(MasterData_Item.Items.InGameCurrency));
				Assert.Equal(15, Item(MasterData_Item.Items.HeroPoint));
				Assert.Equal("0 / 3", sell.SelectedCardCountText.text);
				Assert.False(sell.SellButton.interactable);
				Assert.Contains(game.Server.RequestLog, line => line.Contains("/api/object/sale -> 200 res=0"));
			}
		}

		[Fact]
		public void SellingIsCappedRefusedForDeckCardsAndAsksBeforeLosingHeroPoints()
		{
			using (var game = new Started())
			{
				ToMainScene();
				var sell = Open<MainUI_SellController>(Menu.Sell);

				// SellMaxCount (3) counts cards and gadgets together.
				Entry(sell.CardInventory, 1004).OnTap();
				Entry(sell.CardInventory, 1005).OnTap();
				Entry(sell.CardInventory, 1006).OnTap();
				sell.OnTap_InventorySwitch();
				Started.Until(() => !sell.IsInTransition, "the gadget list is shown");
				Assert.Equal("3", sell.SwitchButtonController.CounterText.text);
				Entry(sell.GadgetInventory, 2003).OnTap();
				Assert.Equal("3 / 3", sell.SelectedCardCountText.text);
				Assert.False(Entry(sell.GadgetInventory, 2003).SelectedIcon.gameObject.activeSelf);
				sell.OnTap_Reset();
				Assert.Equal("0 / 3", sell.SelectedCardCountText.text);

				// Past the hero points' max_count (99999) the player is asked first; NO sends nothing.
				Data.UserInfos.SetItemCount(MasterData_Item.Items.HeroPoint, 99995);
				Entry(sell.GadgetInventory, 2003).OnTap();
				sell.OnTap_InventorySwitch();
				Started.Until(() => !sell.IsInTransition, "the card list is shown");
				Entry(sell.CardInventory, 1006).OnTap();
				Sell(sell).OnTap_Confirm();
				Started.Until(() => Dialogs.YESNOController.IsOpen, "the hero point question");
				Assert.Equal(string.Format(Localization.Get("CardSell_MedalOverCount_Text"), 99999), Dialogs.YESNOController.Content.text);
				Dialogs.YESNOController.OnTap_NO();
				Shown<MainUI_SellController>(Menu.Sell);
				Assert.DoesNotContain(game.Server.RequestLog, line => line.Contains("object/sale"));
				Assert.Equal("2 / 3", sell.SelectedCardCountText.text);

				// A deck card's lock blocks the tap; past it, the server refuses the sale and keeps the box.
				sell.OnTap_Reset();
				Data.UserInfos.SetItemCount(MasterData_Item.Items.HeroPoint, 0);
				Entry(sell.CardInventory, 1001).OnTap();
				Sell(sell).OnTap_Confirm();
				UntilSold(game, sell, 1);
				Assert.False(sell.SellAPIController.Success);
				Assert.Contains(game.Server.RequestLog, line => line.Contains("/api/object/sale -> 200 res=1005"));
				Assert.Equal(6, Data.UserInfos.card.Count);
				Assert.Equal("1 / 3", sell.SelectedCardCountText.text);
			}
		}

		static UICardBoxExtensionEntry ShopEntry(int shopId)
		{
			return Object.FindObjectsOfType<UICardBoxExtensionEntry>().First(e => e.isActiveAndEnabled && e.Model != null && e.Model.shopID == shopId);
		}

		[Fact]
		public void ABoxExtensionRaisesTheBoxSizeForItsOrbs()
		{
			using (var game = new Started())
			{
				ToMainScene();
				Open<MainUI_CardBoxExtensionController>(Menu.CardBoxExtension);
				ShopEntry(101).OnTap();
				Started.Until(() => Dialogs.YESNOController.IsOpen, "the purchase question");
				Dialogs.YESNOController.OnTap_YES();
				Started.Until(() => Dialogs.OKController.IsOpen, "the result");
				Assert.Equal(string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_Result"), 55), Dialogs.OKController.Content.text);
				Dialogs.OKController.OnTap_OK();
				Assert.Equal(55, Data.UserInfos.GetCardInventorySize());
				Assert.Equal(45, Item(MasterData_Item.Items.FreePurchaseItem));

				// 60 orbs for +50 is more than the 45 left: the player is offered the orb shop instead.
				ShopEntry(102).OnTap();
				Started.Until(() => Dialogs.YESNOController.IsOpen, "the orb question");
				Assert.Equal(string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_NotEnoughOrb"), 60), Dialogs.YESNOController.Content.text);
				Dialogs.YESNOController.OnTap_NO();

				// At 298 the box cannot take 5 more (max_count 300): refused before any request.
				Data.UserInfos.SetItemCount(MasterData_Item.Items.CardInventoryMax, 298);
				Started.Until(() => !DialogManager.HasAnyDialogOpen(), "the question closes");
				ShopEntry(101).OnTap();
				Started.Until(() => Dialogs.OKController.IsOpen, "the limit message");
				Assert.Equal(Localization.Get("Shop_CardBoxExtension_Dialog_AlreadyLimit"), Dialogs.OKController.Content.text);
				Assert.Single(game.Server.RequestLog.Where(line => line.Contains("shop/buy")));
			}
		}

		[Fact]
		public void TheCollectionMarksTheObtainedCardsAndOpensTheirDetails()
		{
			using (var game = new Started())
			{
				// The cards held at login count as obtained.
				ToMainScene();
				Open<MainUI_CardCollectionController>(Menu.CardCollection);
				var entries = Object.FindObjectsOfType<MainUI_CardCollectionEntry>().Where(e => e.Card != null).ToDictionary(e => e.Card.card_id);
				Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007 }, entries.Keys.OrderBy(id => id));
				Assert.All(entries.Values.Where(e => e.Card.card_id != 1007), e => Assert.True(e.IsObtained));
				Assert.False(entries[1007].IsObtained);
				Assert.True(entries[1007].UnknownCover.activeSelf);

				entries[1007].OnTap();
				Assert.False(Dialogs.CardDetailController.IsOpen);
				entries[1003].OnTap();
				Started.Until(() => Dialogs.CardDetailController.IsOpen, "the card details open");
				Assert.Equal("Gale Runner", Dialogs.CardDetailController.CardAlias.text);
				// A card shown from the collection is no owned card: no favourite.
				Assert.False(Dialogs.CardDetailController.FavoriteToggle.gameObject.activeSelf);
			}
		}
	}
}
