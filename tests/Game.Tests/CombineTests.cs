/*
 * Drives the card and gadget combine, evolution and deck editor menus as a player would, through
 * Started's menu helpers. The result is then checked twice: in the client's WebModelData and in
 * the server's copy of the user, read through ServerState, Number and ServerItem. ToMainScene runs
 * first in every test and resets the static inventory sort and menu type, so the lists start out
 * the same. A combine is set up by ChooseCombineBase and then ChooseMaterials, in that order,
 * because the material selection opens from the combine menu the first one returns. Requests are
 * awaited through the server's request log together with the API controller's processing flag.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

namespace Game.Tests
{
	/// <summary>
	/// Combine, evolve and deck editing (jobs 20-22). The new user holds cards 1001, 1002, 1003 (in
	/// the deck), 1005, 1004, 1006, gadgets 2001 (until the deck-edit tutorial equips it), 2002 (in
	/// the deck), 2003, 10000 currency and stones 1 (x3) and 2 (x1); CardLevels in master.json take 100 x level exp per level.
	/// </summary>
	public class CombineTests
	{
		/// <summary>
		/// Read on every access, so it follows the singleton of the current session.
		/// </summary>
		static WebModelData Data
		{
			get { return WebModelData.GetInstance; }
		}

		static void ToMainScene()
		{
			Started.ToMainScene();
			// The menu type and both sorts are static settings, so a value left by an earlier test
			// would change which list opens and the order of its entries. The gadget test sets
			// Gadget after this call.
			MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Card);
			MainUI_CardEntryContainer.CardSort.SetSort(CardInventory_Sort.DefaultSort);
			MainUI_GadgetEntryContainer.GadgetSort.SetSort(GadgetInventory_Sort.DefaultSort);
		}

		static UICardEntry Entry(ACardListController list, int cardId)
		{
			// Only entries parented to the list's Holder count, so entries kept elsewhere in
			// cardEntries are skipped. First throws if the card has no such entry, which fails the
			// test at once.
			return list.cardEntries.First(e => e.Card.card_id == cardId && e.transform.parent == list.Holder);
		}

		static UIObjectConfirmationPopUp BaseConfirmation(MainUI_InventoryController selection)
		{
			// Reads the public field named BaseConfirmation by reflection. GetField without
			// binding flags sees public fields only, and if the field is missing, GetValue is
			// called on null and throws.
			return (UIObjectConfirmationPopUp)selection.GetType().GetField("BaseConfirmation").GetValue(selection);
		}

		/// <summary>Combine_BaseSelection: taps the card, confirms it in the pop-up; runs until the combine menu is shown.</summary>
		static MainUI_CombineController ChooseCombineBase(int cardId)
		{
			var selection = Started.OpenMenu<MainUI_InventoryController>(Menu.Combine_BaseSelection);
			Entry(selection.CardInventory, cardId).OnTap();
			// The tap alone only opens the confirmation pop-up; the base is taken once its confirm
			// button is invoked.
			UIObjectConfirmationPopUp popUp = BaseConfirmation(selection);
			Assert.True(popUp.IsOpen);
			popUp.ConfirmButton.onClick.Invoke();
			return Started.Shown<MainUI_CombineController>(Menu.Combine_Combine);
		}

		/// <summary>A material slot opens Combine_MaterialSelection; taps the cards there and confirms back.</summary>
		static void ChooseMaterials(MainUI_CombineController combine, params int[] cardIds)
		{
			// No slot entry is passed; the call is only relied on to open the material selection.
			combine.OnTap_MaterialEntry(null);
			var materials = Started.Shown<MainUI_Combine_MaterialSelectionController>(Menu.Combine_MaterialSelection);
			foreach (int cardId in cardIds)
				Entry(materials.CardMenu.CardInventory, cardId).OnTap();
			materials.OnTap_Confirm();
			// Waiting for the combine menu again makes sure its preview reflects the chosen
			// materials before a caller reads it.
			Started.Shown<MainUI_CombineController>(Menu.Combine_Combine);
		}


		[Fact]
		public void CombiningTwoCardsIntoABaseRaisesItsExpAndLevelTakesThePriceAndRemovesTheMaterials()
		{
			using (var game = new Started())
			{
				ToMainScene();
				UserCard baseCard = Data.UserInfos.card.First(c => c.card_id == 1005);
				// Materials are kept by user card id, because those rows disappear after the
				// combine and must be looked up by id afterwards.
				int[] materialIds = Data.UserInfos.card.Where(c => c.card_id == 1004 || c.card_id == 1006).Select(c => c.id).ToArray();
				int money = Data.UserInfos.GetInGameCurrency();

				MainUI_CombineController combine = ChooseCombineBase(1005);
				Assert.Same(baseCard, Data.CurrentCombineBase);
				ChooseMaterials(combine, 1004, 1006);
				// Two level 1 materials: 200 exp (100 x level each), 200 currency (100 x base level x 2);
				// level 1 takes 100 exp, level 2 200: the preview shows level 2, 200 - 100 = 100 to go.
				Assert.Equal("200", combine.ExpGain.text);
				Assert.Equal("200", combine.Price.text);
				Assert.Equal("2", combine.ResultLevelText.text);
				Assert.Equal("100", combine.ExpForNextLevel.text);
				// The stats at level 2: HP 200 -> 212 of its 200..800 over levels 1..50.
				Assert.Equal("12", combine.ValueHolder_HP.AddValue.text);
				Assert.True(combine.ConfirmButton.interactable);

				combine.OnTap_Confirm();
				Started.Find<DialogManager>().YESNOController.OnTap_YES();
				// The log check is needed because IsProcessingRequest is also false before the
				// request goes out; only both together mean the reply has been handled.
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/card/combine")) && !combine.APIController.IsProcessingRequest, "card/combine is answered");
				// The animation shows the combined card, at its new level (the server's first roll is a normal success).
				Started.Until(() => UIMenuManager.GetInstance.IsMenuOpen(Menu.CombineEvolAnimation) && !UIMenuManager.GetInstance.IsBusy, "the animation opens");
				var animation = Object.FindObjectOfType<MainUI_CombineEvolAnimationController>();
				Assert.Equal("Lv 2", animation.ResultText.text);
				Assert.Equal(Localization.Get("CombineAnimation_Title_Normal"), animation.TitleText.text);
				Started.Until(() => !UIMenuManager.GetInstance.IsMenuOpen(Menu.CombineEvolAnimation) && Data.CurrentCombineBase != baseCard, "the result is shown");

				// Looked up again by id instead of read from baseCard, because the client's
				// current base has moved off that object.
				UserCard combined = Data.UserInfos.GetUserCardForID(baseCard.id);
				Assert.Equal(2, combined.level);
				Assert.Equal(100, combined.exp);
				Assert.Equal(money - 200, Data.UserInfos.GetInGameCurrency());
				Assert.All(materialIds, id => Assert.Null(Data.UserInfos.GetUserCardForID(id)));
				// Six cards at the start, less the two materials, leave 4.
				Assert.Equal(4, Data.UserInfos.card.Count);
				// The server keeps the same.
				var state = ServerState(game);
				var row = state["card"].AsArray().First(c => Number(c["id"]) == baseCard.id);
				Assert.Equal(2, Number(row["level"]));
				Assert.Equal(100, Number(row["exp"]));
				Assert.Equal(money - 200, ServerItem(game, MasterData_Item.Items.InGameCurrency));
				Assert.Equal(4, state["card"].AsArray().Count);
			}
		}

		/// <summary>The server's state of the user (its login reply's keys), read through the test hook.</summary>
		static System.Text.Json.Nodes.JsonObject ServerState(Started game)
		{
			System.Text.Json.Nodes.JsonObject copy = null;
			// EditUser hands the callback the state itself; DeepClone takes a copy, so later edits
			// cannot change what the test reads. If the callback never runs, copy stays null and
			// the caller's indexer throws.
			game.Server.EditUser(Data.UserInfos.view_id, state => copy = (System.Text.Json.Nodes.JsonObject)state.DeepClone());
			return copy;
		}

		/// <summary>A number of the server's state, whichever number type it was written as.</summary>
		static long Number(System.Text.Json.Nodes.JsonNode node)
		{
			// ToJsonString gives the number's text, such as "100", whether it was stored as int or
			// long, and long.Parse reads it. A number stored as a JSON string would come out
			// quoted and fail to parse.
			return long.Parse(node.ToJsonString());
		}

		static long ServerItem(Started game, MasterData_Item.Items item)
		{
			// Finds the item row whose id equals the enum's int value and returns its num.
			return Number(ServerState(game)["item"].AsArray().First(row => Number(row["id"]) == (int)item)["num"]);
		}

		[Fact]
		public void TheCombinePriceTooHighForTheUserKeepsConfirmOffAndTheBaseAsAMaterialIsLockedAndRefused()
		{
			using (var game = new Started())
			{
				ToMainScene();
				UserCard baseCard = Data.UserInfos.card.First(c => c.card_id == 1005);
				// 150 currency, on both sides: two materials cost 200.
				Data.UserInfos.SetItemCount(MasterData_Item.Items.InGameCurrency, 150);
				// Assigning inside the EditUser callback changes the server's own state, as the
				// 150 read back after the refused request confirms.
				game.Server.EditUser(Data.UserInfos.view_id, state => state["item"].AsArray().First(row => Number(row["id"]) == (int)MasterData_Item.Items.InGameCurrency)["num"] = 150);

				MainUI_CombineController combine = ChooseCombineBase(1005);
				combine.OnTap_MaterialEntry(null);
				var materials = Started.Shown<MainUI_Combine_MaterialSelectionController>(Menu.Combine_MaterialSelection);
				// The base is listed among the materials under its Lock_Base overlay, which catches the taps.
				UICardEntry baseEntry = Entry(materials.CardMenu.CardInventory, 1005);
				Assert.True(baseEntry.Lock_Base.activeSelf);
				Assert.True(baseEntry.Lock_Base.GetComponent<UnityEngine.UI.Image>().enabled);
				Entry(materials.CardMenu.CardInventory, 1004).OnTap();
				// One level 1 material costs 100 (100 x base level), within the 150 held, so the
				// price shows the can-pay colour; the second material raises it to 200, past 150.
				Assert.Equal(materials.CanPayPriceColor, materials.PriceText.color);
				Entry(materials.CardMenu.CardInventory, 1006).OnTap();
				Assert.Equal("200", materials.PriceText.text);
				Assert.Equal(materials.CanNotPayPriceColor, materials.PriceText.color);
				materials.OnTap_Confirm();
				Started.Shown<MainUI_CombineController>(Menu.Combine_Combine);
				Assert.False(combine.ConfirmButton.interactable);
				Assert.Equal(combine.CanNotPayPrice, combine.Price.color);
				// Confirm is tapped even though the button is not interactable; the handler itself
				// must refuse, since no yes/no dialog opens.
				combine.OnTap_Confirm();
				Assert.False(Started.Find<DialogManager>().YESNOController.IsOpen);

				// The server refuses the base as its own material, and takes nothing.
				var selected = new List<UICardEntry> { baseEntry };
				// Calling the API controller directly goes around the menus, so the server's own
				// check on a base used as its own material is what gets exercised.
				combine.APIController.DoAPI(baseCard, selected, new List<UIGadgetEntry>(), new List<UIStoneEntry>());
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/card/combine")) && !combine.APIController.IsProcessingRequest, "card/combine is answered");
				Assert.False(combine.APIController.Succeeded);
				// Nothing was taken: the currency stays at 150 and all six cards remain.
				Assert.Equal(150, ServerItem(game, MasterData_Item.Items.InGameCurrency));
				Assert.Equal(6, ServerState(game)["card"].AsArray().Count);
			}
		}

		[Fact]
		public void ChangingADeckSlotInTheDeckEditorIsSentAndKept()
		{
			using (var game = new Started())
			{
				ToMainScene();
				UserCard newCard = Data.UserInfos.card.First(c => c.card_id == 1005);
				UserGadget newGadget = Data.UserInfos.gadget.First(g => g.gadget_id == 2003);

				Started.Find<MainUI_PortalController>().OnTap_Character();
				var cardMenu = Started.Shown<MainUI_CardMenuController>(Menu.CardMenu);
				cardMenu.DeckEditButton.onClick.Invoke();
				var edition = Started.Shown<MainUI_DeckEditionController>(Menu.DeckEdition);
				MainUI_DeckEntry deck = edition.CurrentDeckEntry;
				// The starting deck holds three characters, so slot index 2 is the last one.
				Assert.Equal(3, deck.Characters.Count);

				// The third slot's card becomes 1005: picked in Deck_ObjectSelection and confirmed.
				deck.Characters[2].OnTap_MainCard();
				var selection = Started.Shown<MainUI_Deck_ObjectSelectionController>(Menu.Deck_ObjectSelection);
				// Cards already in the deck are marked.
				Assert.True(Entry(selection.CardInventory, 1001).Lock_InDeck.activeSelf);
				Entry(selection.CardInventory, 1005).OnTap();
				selection.ObjectConfirmation.ConfirmButton.onClick.Invoke();
				// The request count is compared exactly, 1 here and 2 after the gadget change, so
				// each wait matches its own request.
				Started.Until(() => game.Server.RequestLog.Count(line => line.Contains("/api/deck/update")) == 1, "deck/update is sent");
				Started.Shown<MainUI_DeckEditionController>(Menu.DeckEdition);
				// The deck slot stores the user card id, not the card_id 1005.
				Assert.Equal(newCard.id, Data.UserInfos.CurrentDeck.characters[2].user_card_id);
				Assert.Equal("Aria", edition.CurrentDeckEntry.Characters[2].MainCardName.text);

				// Then gadget 2003 in its first gadget place.
				edition.CurrentDeckEntry.Characters[2].OnTap_SubCard(0);
				selection = Started.Shown<MainUI_Deck_ObjectSelectionController>(Menu.Deck_ObjectSelection);
				selection.GadgetInventory.gadgetEntries.First(e => e.Gadget != null && e.Gadget.gadget_id == 2003 && e.transform.parent == selection.GadgetInventory.Holder).OnTap();
				selection.ObjectConfirmation.ConfirmButton.onClick.Invoke();
				Started.Until(() => game.Server.RequestLog.Count(line => line.Contains("/api/deck/update")) == 2, "deck/update is sent again");
				Started.Shown<MainUI_DeckEditionController>(Menu.DeckEdition);
				// gadget_id holds user gadget ids, so it must equal an array holding only the new
				// gadget's id.
				Assert.Equal(new[] { newGadget.id }, Data.UserInfos.CurrentDeck.characters[2].gadget_id);

				// The server's first deck is read as the one the editor changed.
				var slot = ServerState(game)["deck"].AsArray()[0]["characters"].AsArray()[2];
				Assert.Equal(newCard.id, Number(slot["user_card_id"]));
				// Each id node is parsed through Number and narrowed to int to compare with the
				// client's ids.
				Assert.Equal(new[] { newGadget.id }, slot["gadget_id"].AsArray().Select(id => (int)Number(id)).ToArray());
				Assert.True(Data.UserInfos.AnyDeckContainsUserCard(newCard.id));
			}
		}

		[Fact]
		public void EvolvingAMaxLevelCardTurnsItIntoTheRoutesResultAndUsesTheMaterial()
		{
			using (var game = new Started())
			{
				ToMainScene();
				// Route 1 of CardEvolutions: 1002 (max level 30) becomes 1006 for card 1004 and 500 currency.
				UserCard baseCard = Data.UserInfos.card.First(c => c.card_id == 1002);
				UserCard material = Data.UserInfos.card.First(c => c.card_id == 1004);
				int money = Data.UserInfos.GetInGameCurrency();
				// Level 30 is set in the client and, through EditUser, on the server, so both
				// sides see the level the route requires.
				baseCard.level = 30;
				game.Server.EditUser(Data.UserInfos.view_id, state => state["card"].AsArray().First(c => Number(c["id"]) == baseCard.id)["level"] = 30);

				var selection = Started.OpenMenu<MainUI_InventoryController>(Menu.Evolution_BaseSelection);
				// Only cards with a route are listed: 1002, in a deck, is marked but can be tapped.
				Assert.Equal(new[] { 1002 }, selection.CardInventory.cardEntries.Where(e => e.transform.parent == selection.CardInventory.Holder).Select(e => e.Card.card_id).ToArray());
				Entry(selection.CardInventory, 1002).OnTap();
				BaseConfirmation(selection).ConfirmButton.onClick.Invoke();
				var evolution = Started.Shown<MainUI_EvolutionController>(Menu.Evolution);
				Assert.Same(baseCard, Data.CurrentEvolutionBase);
				Assert.False(evolution.LevelNotEnoughContainer.activeSelf);
				MainUI_EvolutionEntry route = evolution.Holder.GetComponentsInChildren<MainUI_EvolutionEntry>().Single();
				// The material slot is filled with the first usable 1004.
				Assert.Equal(new[] { material }, route.SelectedUserCards);
				Assert.Equal("500", route.PriceText.text);
				Assert.True(evolution.EvolveButton.interactable);

				evolution.OnTap_Evolution();
				Started.Find<DialogManager>().YESNOController.OnTap_YES();
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/card/evolution")) && !evolution.APIController.IsProcessingRequest, "card/evolution is answered");
				Assert.True(evolution.APIController.Succeeded);
				Started.Until(() => !UIMenuManager.GetInstance.IsMenuOpen(Menu.Evolution), "the menu goes back after the result");

				UserCard evolved = Data.UserInfos.GetUserCardForID(baseCard.id);
				// The evolved card keeps its user card id; its card_id changes to 1006 and its
				// level starts again at 1.
				Assert.Equal(1006, evolved.card_id);
				Assert.Equal(1, evolved.level);
				Assert.Null(Data.UserInfos.GetUserCardForID(material.id));
				Assert.Equal(money - 500, Data.UserInfos.GetInGameCurrency());
				var row = ServerState(game)["card"].AsArray().First(c => Number(c["id"]) == baseCard.id);
				Assert.Equal(1006, Number(row["card_id"]));
				Assert.Equal(1, Number(row["level"]));
				Assert.Equal(money - 500, ServerItem(game, MasterData_Item.Items.InGameCurrency));
				// Six cards less the one material leave 5 on the server.
				Assert.Equal(5, ServerState(game)["card"].AsArray().Count);
			}
		}

		[Fact]
		public void ACardAtMaxLevelAndMaxLuckIsNoCombineBaseAndTheMaterialCapCountsStoneKinds()
		{
			using (var game = new Started())
			{
				ToMainScene();
				// 1004 at its max level 40 and max luck 50 can gain nothing; 1006 at max level can still gain luck.
				UserCard full = Data.UserInfos.card.First(c => c.card_id == 1004);
				// These edits go to the client only: the base selection below reads the client's
				// cards, and no request carries them.
				full.level = 40;
				full.luck = 50;
				Data.UserInfos.card.First(c => c.card_id == 1006).level = 50;
				var selection = Started.OpenMenu<MainUI_InventoryController>(Menu.Combine_BaseSelection);
				int[] listed = selection.CardInventory.cardEntries.Where(e => e.transform.parent == selection.CardInventory.Holder).Select(e => e.Card.card_id).ToArray();
				Assert.DoesNotContain(1004, listed);
				Assert.Contains(1006, listed);
				// Deck cards are listed and can be bases.
				Assert.Contains(1001, listed);
				Entry(selection.CardInventory, 1001).OnTap();
				// The pop-up opening shows the deck card was accepted as a base; closing it leaves
				// the selection ready for ChooseCombineBase.
				Assert.True(BaseConfirmation(selection).IsOpen);
				BaseConfirmation(selection).OnTap_Close();

				// Eight more cards of the client's own, then a base: two stone kinds and eight cards make ten.
				for (int i = 0; i < 8; i++)
					Data.UserInfos.AddUserCard(new UserCard { id = 900000 + i, card_id = 1004, level = 1 });
				MainUI_CombineController combine = ChooseCombineBase(1005);
				combine.OnTap_MaterialEntry(null);
				var materials = Started.Shown<MainUI_Combine_MaterialSelectionController>(Menu.Combine_MaterialSelection);
				foreach (int stoneId in new[] { 1, 2 })
				{
					// Each stone kind is chosen, raised by one with a single plus tap, then
					// confirmed; the gadget test taps plus twice to take two.
					materials.StoneMenu.GetEntryForStoneID(stoneId).OnTap_Entry();
					materials.StoneMenu.StoneCountController.OnTap_Plus();
					materials.StoneMenu.StoneCountController.OnTap_Confirm();
				}
				Assert.Equal(2, materials.SelectedStones.Count);
				// The cap counts stone kinds, not units: two kinds fill 2 of the 10 places.
				Assert.Equal("2 / 10", materials.SelectedEntriesCount.text);
				UICardEntry[] free = materials.CardMenu.CardInventory.cardEntries.Where(e => e.transform.parent == materials.CardMenu.CardInventory.Holder && e.Card.id >= 900000).ToArray();
				foreach (UICardEntry entry in free)
					entry.OnTap();
				Assert.Equal(8, materials.SelectedCards.Count);
				Assert.Equal("10 / 10", materials.SelectedEntriesCount.text);
				// The eleventh is refused.
				Entry(materials.CardMenu.CardInventory, 1006).OnTap();
				Assert.Equal(8, materials.SelectedCards.Count);
				// Two stones and eight level 1 cards: 1000 exp; the price counts stone units (10 x 100).
				Assert.Equal("1000", materials.ReceiveExpText.text);
				Assert.Equal("1000", materials.PriceText.text);
			}
		}

		[Fact]
		public void CombiningStonesIntoAGadgetSendsGadgetCombineAndUsesTheStones()
		{
			using (var game = new Started())
			{
				ToMainScene();
				// Switched after ToMainScene, which set Card, so the base selection lists gadgets.
				MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Gadget);
				UserGadget baseGadget = Data.UserInfos.gadget.First(g => g.gadget_id == 2003);
				int money = Data.UserInfos.GetInGameCurrency();

				var selection = Started.OpenMenu<MainUI_InventoryController>(Menu.Combine_BaseSelection);
				// The gadget is matched by its user gadget id; entries without a gadget are
				// skipped.
				selection.GadgetInventory.gadgetEntries.First(e => e.Gadget != null && e.Gadget.id == baseGadget.id).OnTap();
				BaseConfirmation(selection).ConfirmButton.onClick.Invoke();
				var combine = Started.Shown<MainUI_CombineController>(Menu.Combine_Combine);
				combine.OnTap_MaterialEntry(null);
				var materials = Started.Shown<MainUI_Combine_MaterialSelectionController>(Menu.Combine_MaterialSelection);
				// Two of stone 1 (held: 3): one kind, 200 exp, 200 currency.
				materials.StoneMenu.GetEntryForStoneID(1).OnTap_Entry();
				materials.StoneMenu.StoneCountController.OnTap_Plus();
				materials.StoneMenu.StoneCountController.OnTap_Plus();
				materials.StoneMenu.StoneCountController.OnTap_Confirm();
				// Two units of one kind take one of the 10 places.
				Assert.Equal("1 / 10", materials.SelectedEntriesCount.text);
				materials.OnTap_Confirm();
				Started.Shown<MainUI_CombineController>(Menu.Combine_Combine);
				// 200 exp passes the 100 needed at level 1, so the preview shows level 2.
				Assert.Equal("200", combine.ExpGain.text);
				Assert.Equal("2", combine.ResultLevelText.text);

				combine.OnTap_Confirm();
				Started.Find<DialogManager>().YESNOController.OnTap_YES();
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/gadget/combine")) && !combine.APIController.IsProcessingRequest, "gadget/combine is answered");
				Assert.True(combine.APIController.Succeeded);
				Started.Until(() => !UIMenuManager.GetInstance.IsMenuOpen(Menu.CombineEvolAnimation) && Data.CurrentCombineBase != baseGadget, "the result is shown");

				UserGadget combined = Data.UserInfos.GetUserGadgetForID(baseGadget.id);
				Assert.Equal(2, combined.level);
				// 200 exp less the 100 spent on level 1 leaves 100.
				Assert.Equal(100, combined.exp);
				// Three stones held, less the two used, leave 1.
				Assert.Equal(1, Data.UserInfos.GetUserStone(1).num);
				Assert.Equal(money - 200, Data.UserInfos.GetInGameCurrency());
				var state = ServerState(game);
				Assert.Equal(2, Number(state["gadget"].AsArray().First(g => Number(g["id"]) == baseGadget.id)["level"]));
				Assert.Equal(1, Number(state["stone"].AsArray().First(row => Number(row["id"]) == 1)["num"]));
			}
		}
	}
}
