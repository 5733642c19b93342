/*
 * Loads menu scenes on demand, registers the menus they contain, and runs opening, closing,
 * replacing and back navigation with animations and focus changes. A Menu value maps to a scene
 * name; LoadUIMenu_IE loads that scene, InitLoadedScene finds its UIScene, and InitLoadedMenus
 * registers and initializes each menu by type. Open menus live in openMenus as a list of stacks:
 * OpenMenu pushes a new stack, ReplaceMenu appends to the top stack, and Back pops within that
 * stack or closes it. Each open, close, replace and pop raises _busyLockCount while its animations
 * run, and Update ignores the back button while that count is above zero. A Single-mode scene load
 * purges references to objects destroyed with the old scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Menu enum identifies menus, and SceneForMenus names the scene that contains each one;
/// LoadUIMenu_IE uses that name to load it.
/// </summary>
public static class UIMenuDefinitions
{
	/// <summary>
	/// Some menus share a scene: Multi_RoomCodeInput uses the Multi_QuestCategory scene and
	/// SellRarityConfirm uses the Sell scene, so loading one of them registers every menu in that
	/// scene. Option and SubGame_ItemSelection have no entry, so requesting them loads nothing.
	/// </summary>
	public static readonly Dictionary<Menu, string> SceneForMenus = new Dictionary<Menu, string>() {
		{ Menu.Home,							"MainUI_HomeScene" },
		{ Menu.QuestCategory,					"MainUI_QuestCategoryScene" },
		{ Menu.AreaSelection,					"MainUI_AreaSelectionScene" },
		{ Menu.QuestSelection,					"MainUI_QuestSelectionScene" },
		{ Menu.QuestConfirmation,				"MainUI_QuestConfirmationScene" },
		{ Menu.SupportSelection,				"MainUI_SupportSelection" },
		{ Menu.Matchmaking,						"MainUI_MatchmakingScene" },
		{ Menu.ChapterSelection,				"MainUI_ChapterSelectionScene" },
		{ Menu.DeckSelection,					"MainUI_DeckSelectionScene" },
		{ Menu.DeckEdition,						"MainUI_DeckEditionScene" },
		{ Menu.Multi_DeckSelection,				"MainUI_Multi_DeckSelectionScene" },
		{ Menu.Multi_QuestCategory,				"MainUI_Multi_QuestCategoryScene" },
		{ Menu.Multi_RoomCodeInput,				"MainUI_Multi_QuestCategoryScene" },
		{ Menu.ADVSelection,					"MainUI_ADVSelectionScene" },
		{ Menu.StoneEvolution,					"MainUI_StoneEvolutionScene" },
		{ Menu.CombineEvolAnimation,			"MainUI_CombineEvolAnimationScene" },
		{ Menu.CardMenu,						"MainUI_CardMenuScene" },
		{ Menu.Inventory,						"MainUI_InventoryScene" },
		{ Menu.SortCard,						"MainUI_SortCardScene" },
		{ Menu.Sell,							"MainUI_SellScene" },
		{ Menu.SellRarityConfirm,				"MainUI_SellScene" },
		{ Menu.Deck_ObjectSelection,			"MainUI_Deck_ObjectSelectionScene" },
		{ Menu.Combine_BaseSelection,			"MainUI_Combine_BaseSelectionScene" },
		{ Menu.Combine_Combine,					"MainUI_CombineScene" },
		{ Menu.Combine_MaterialSelection,		"MainUI_Combine_MaterialSelectionScene" },
		{ Menu.Evolution_BaseSelection,			"MainUI_Evolution_BaseSelectionScene" },
		{ Menu.Evolution,						"MainUI_EvolutionScene" },
		{ Menu.CharacterStatus,					"MainUI_CharacterStatusScene" },
		{ Menu.CardCollection,					"MainUI_CardCollectionScene" },
		{ Menu.SortGadget,						"MainUI_SortGadgetScene" },
		{ Menu.Gasha,							"MainUI_GashaScene" },
		{ Menu.GashaResult,						"MainUI_GashaResultScene" },
		{ Menu.Shop,							"MainUI_ShopScene" },
		{ Menu.PurchaseUnit,					"MainUI_PurchaseUnitScene" },
		{ Menu.PurchaseQuest,					"MainUI_PurchaseQuestScene" },
		{ Menu.CardBoxExtension,				"MainUI_CardBoxExtensionScene" },
		{ Menu.GadgetBoxExtension,				"MainUI_GadgetBoxExtensionScene" },
		{ Menu.ExchangePoint,					"MainUI_ExchangePointScene" },
		{ Menu.Friend,							"MainUI_FriendScene" },
		{ Menu.FriendList,						"MainUI_FriendListScene" },
		{ Menu.Menu,							"MainUI_MenuScene" },
		{ Menu.Migration,						"MainUI_MigrationScene" },
		{ Menu.Collections,						"MainUI_CollectionsScene" },
		{ Menu.UserStatus,						"MainUI_UserStatusScene" },
		{ Menu.UserNameChange,					"MainUI_UserNameChangeScene" },
		{ Menu.Terms,							"MainUI_TermsScene" },
		{ Menu.Present,							"MainUI_PresentScene" },
		{ Menu.Challenge,						"MainUI_ChallengeScene" },
		{ Menu.SubGame_SlotSelection,			"MainUI_SubGame_SlotSelectionScene" },
		{ Menu.SubGame_SlotDetail,				"MainUI_SubGame_SlotDetailScene" },
		{ Menu.SubGame_Result,					"MainUI_SubGame_ResultScene" },
		{ Menu.SubGame_TimeSelection,			"MainUI_SubGame_TimeSelectionScene" },
		{ Menu.SubGame_CharacterSelection,		"MainUI_SubGame_CharacterSelectionScene" },
	};

	/// <summary>
	/// Values are grouped in explicit blocks, and each unassigned member is one above the member
	/// before it, e.g. QuestCategory is 51, Matchmaking is 56, Option is 206 and GadgetBoxExtension
	/// is 207.
	/// </summary>
	public enum Menu
	{
		/// <summary>
		/// Menus that report this type are skipped during registration in InitLoadedMenus.
		/// </summary>
		Undefined							= -1,
		Home								= 50,
		QuestCategory,
		AreaSelection,
		QuestSelection,
		QuestConfirmation,
		SupportSelection,
		Matchmaking,
		ChapterSelection					= 60,
		DeckSelection,
		DeckEdition,
		Multi_DeckSelection,
		Multi_QuestCategory,
		Multi_RoomCodeInput,
		ADVSelection						= 70,
		StoneEvolution,
		CombineEvolAnimation,
		CardMenu							= 100,
		Inventory							= 110,
		SortCard,
		Sell,
		SellRarityConfirm,
		Deck_ObjectSelection,
		Combine_BaseSelection				= 120,
		Combine_Combine,
		Combine_MaterialSelection,
		Evolution_BaseSelection				= 130,
		Evolution,
		CharacterStatus,
		CardCollection,
		SortGadget							= 140,
		Gasha								= 150,
		GashaResult,
		Shop								= 200,
		PurchaseUnit						= 203,
		PurchaseQuest,
		CardBoxExtension,
		Option,
		GadgetBoxExtension,
		ExchangePoint,
		Friend								= 250,
		FriendList,
		Menu								= 300,
		Migration,
		Collections,
		UserStatus,
		UserNameChange,
		Terms,
		Present								= 330,	
		Challenge							= 340,
		SubGame_SlotSelection				= 350,
		SubGame_SlotDetail,
		SubGame_Result,
		SubGame_CharacterSelection,
		SubGame_TimeSelection,
		SubGame_ItemSelection,
	}
}

/// <summary>
/// Singleton that owns menu loading and navigation; the public methods wrap private coroutines in
/// StartCoroutine so that callers can yield on the returned Coroutine.
/// </summary>
public class UIMenuManager : MonoSingleton<UIMenuManager>
{
	/// <summary>
	/// Menus whose back action first asks for a YES/NO confirmation in Back_IE.
	/// </summary>
	private static readonly List<UIMenuDefinitions.Menu> ConfirmationNeededMenus = new List<UIMenuDefinitions.Menu>()
	{
		UIMenuDefinitions.Menu.Matchmaking,
	};

	/// <summary>
	/// UIScene roots initialized so far; destroyed entries are purged on Single-mode scene loads.
	/// </summary>
	private List<UIScene> loadedUIScenes					= new List<UIScene>();
	/// <summary>
	/// One registered instance per menu type; a later scene that declares the same type overwrites
	/// the earlier entry.
	/// </summary>
	private Dictionary<UIMenuDefinitions.Menu, UIMenu> loadedMenus	= new Dictionary<UIMenuDefinitions.Menu, UIMenu>();
	/// <summary>
	/// Menu types whose scene load is in progress, so that concurrent LoadUIMenu_IE calls for the
	/// same menu wait instead of loading it twice.
	/// </summary>
	private List<UIMenuDefinitions.Menu> loadingMenus		= new List<UIMenuDefinitions.Menu>();

	/// <summary>
	/// The outer list holds the open stacks, newest last; each inner list is one stack's history,
	/// with its visible menu last.
	/// </summary>
	private List<List<UIMenu>> openMenus					= new List<List<UIMenu>>();

	/// <summary>
	/// A counter rather than a flag, so overlapping transitions such as the closes started by
	/// CloseAllMenus_IE keep IsBusy true until the last one ends.
	/// </summary>
	private int _busyLockCount = 0;
	public bool IsBusy { get { return _busyLockCount > 0; } }

	public event System.Action OnBack;

	public List<UIMenu> CurrentMenuHistory { get { return openMenus.Count > 0 ? openMenus[openMenus.Count - 1] : null; } }
	public UIMenu CurrentMenu { get { return CurrentMenuHistory != null && CurrentMenuHistory.Count > 0 ? CurrentMenuHistory[CurrentMenuHistory.Count - 1] : null; } }
	/// <summary>
	/// Ten per open stack plus the top stack's length; e.g. two stacks with three menus in the top
	/// one give 23. OpenMenu_IE reads this before pushing, so with one stack of two menus the new
	/// menu gets 12.
	/// </summary>
	public int NextDepth { get { return openMenus.Count * 10 + (CurrentMenuHistory == null ? 0 : CurrentMenuHistory.Count); } }

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means a disabled manager receives no
	/// scene-load callbacks.
	/// </summary>
	private void OnEnable()
	{
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}

	/// <summary>
	/// A Single-mode load replaces the loaded scenes, and Unity's overloaded == makes references to
	/// destroyed objects compare equal to null. This handler purges those references from every
	/// collection so that lookups don't return dead menus. Additive loads are ignored.
	/// </summary>
	private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (mode != LoadSceneMode.Single) return;

		loadedUIScenes.RemoveAll(x => x == null);

		// Pending load markers are dropped so that later requests for those menus are not held in
		// the wait loop of LoadUIMenu_IE.
		loadingMenus.Clear();

		// The keys are gathered first because a Dictionary cannot be modified while it is being
		// enumerated.
		var invalidLoadedMenus = new List<UIMenuDefinitions.Menu>();
		foreach (var pair in loadedMenus)
		{
			if (pair.Value == null)
			{
				invalidLoadedMenus.Add(pair.Key);
			}
		}
		for (int i = 0; i < invalidLoadedMenus.Count; i++)
		{
			loadedMenus.Remove(invalidLoadedMenus[i]);
		}

		for (int i = 0; i < openMenus.Count; i++)
		{
			openMenus[i].RemoveAll(x => x == null);
		}
		// Stacks emptied by the purge are removed so that CurrentMenuHistory does not return an
		// empty stack.
		openMenus.RemoveAll(x => x.Count == 0);
	}

	/// <summary>
	/// Registers each menu of the scene under its MenuType, then runs its Initialize and waits when
	/// that returns a non-null value. Menus are handled one after another in list order; null
	/// entries and Undefined types are skipped.
	/// </summary>
	private IEnumerator InitLoadedMenus(UIScene scene)
	{
		for (int i = 0; i < scene.MenuList.Count; i++)
		{
			if (scene.MenuList[i] == null) continue;
			var menuType = scene.MenuList[i].MenuType;
			if (menuType == UIMenuDefinitions.Menu.Undefined) continue;

			// An existing registration is replaced, so the menu from the most recently initialized
			// scene wins for a given type.
			if (loadedMenus.ContainsKey(menuType))
			{
				loadedMenus[menuType] = scene.MenuList[i];
			}
			else
			{
				loadedMenus.Add(menuType, scene.MenuList[i]);
			}
			var menuInitCoroutine = scene.MenuList[i].Initialize();
			if (menuInitCoroutine != null) yield return menuInitCoroutine;
		}
	}

	/// <summary>
	/// Uses the first root GameObject that carries a UIScene. Without one, the error is logged and
	/// no menus from the scene are registered, so GetLoadedUIMenu keeps returning null and open or
	/// replace requests for them do nothing.
	/// </summary>
	private IEnumerator InitLoadedScene(Scene loadedScene)
	{
		UIScene scene = null;
		foreach (var go in loadedScene.GetRootGameObjects())
		{
			scene = go.GetComponent<UIScene>();

			if (scene != null) break;
		}
		if (scene == null)
		{
			Debug.LogError("No UIScene script on root gameobject of scene " + loadedScene.name);
			yield break;
		}

		// Init runs before the scene is recorded and before its menus are registered and
		// initialized.
		scene.Init(loadedScene);

		loadedUIScenes.Add(scene);

		yield return StartCoroutine(InitLoadedMenus(scene));
	}

	/// <summary>
	/// Shows the loading icon and holds a WorldManager loading lock for the whole load and
	/// initialization, then releases both in reverse order.
	/// </summary>
	private IEnumerator LoadUIScene_IE(string sceneName)
	{
		DialogManager.OpenDialog_LoadingIcon();
		WorldManager.GetInstance.AddLoadingLock(this);
		
		// After the async add, this keeps polling until SceneHelper reports the scene as loaded,
		// so initialization does not start early.
		yield return SceneHelper.AddSceneAsyncIfNotLoaded(sceneName);
		while (!SceneHelper.IsSceneLoaded(sceneName)) yield return null;

		Scene loadedScene = SceneManager.GetSceneByName(sceneName);
		// If Unity does not report the scene as loaded, initialization is skipped, but the lock
		// and the icon are still released below.
		if (loadedScene.isLoaded)
		{
			yield return this.StartCoroutine(InitLoadedScene(loadedScene));
		}

		WorldManager.GetInstance.ReleaseLoadingLock(this);
		DialogManager.CloseDialog_LoadingIcon();
	}

	/// <summary>
	/// First waits out any in-flight load of the same menu, then checks again. For example, when
	/// two callers ask for DeckSelection at once, the second waits, finds the menu registered and
	/// returns without loading it again.
	/// </summary>
	private IEnumerator LoadUIMenu_IE(UIMenuDefinitions.Menu menu)
	{
		while (IsUIMenuLoading(menu)) yield return null;

		// The marker is added before the first yield so that concurrent callers see it; a menu
		// with no scene name is marked and unmarked without anything being loaded.
		if (!IsUIMenuLoaded(menu) && !IsUIMenuLoading(menu))
		{
			loadingMenus.Add(menu);

			string sceneName = GetSceneNameFromMenu(menu);
			if (!string.IsNullOrEmpty(sceneName))
			{
				yield return this.StartCoroutine(LoadUIScene_IE(sceneName));
			}

			loadingMenus.Remove(menu);
		}
	}

	private bool IsUIMenuLoading(UIMenuDefinitions.Menu menu)
	{
		return loadingMenus.Contains(menu);
	}

	private bool IsUIMenuLoaded(UIMenuDefinitions.Menu menu)
	{
		return loadedMenus.ContainsKey(menu);
	}

	/// <summary>
	/// Returns null for a menu type that is not registered.
	/// </summary>
	public UIMenu GetLoadedUIMenu(UIMenuDefinitions.Menu menu)
	{
		UIMenu menuInstance = null;
		bool found = loadedMenus.TryGetValue(menu, out menuInstance);
		return found ? menuInstance : null;
	}

	public Coroutine LoadUIMenu(UIMenuDefinitions.Menu menu)
	{
		return this.StartCoroutine(LoadUIMenu_IE(menu));
	}

	/// <summary>
	/// TryGetValue overwrites the out value with null on a miss, so unmapped menus give null rather
	/// than string.Empty; the IsNullOrEmpty check in LoadUIMenu_IE handles both.
	/// </summary>
	private string GetSceneNameFromMenu(UIMenuDefinitions.Menu menu)
	{
		string sceneName = string.Empty;
		UIMenuDefinitions.SceneForMenus.TryGetValue(menu, out sceneName);
		return sceneName;
	}

	/// <summary>
	/// Loads the menu's scene when needed, then opens the registered instance; if loading
	/// registered nothing for this type, nothing opens.
	/// </summary>
	private IEnumerator LoadAndOpenMenu_IE(UIMenuDefinitions.Menu menu, bool skipAnimation)
	{
		if (!IsUIMenuLoaded(menu))
		{
			yield return this.StartCoroutine(LoadUIMenu_IE(menu));
		}
		UIMenu uiMenu = GetLoadedUIMenu(menu);
		if (uiMenu != null)
		{
			yield return OpenMenu(uiMenu, skipAnimation);
		}
	}

	/// <summary>
	/// Pushes the menu as a new one-entry stack; a menu that is already open in any stack is
	/// ignored.
	/// </summary>
	private IEnumerator OpenMenu_IE(UIMenu menu, bool skipAnimation)
	{
		if (IsMenuOpen(menu)) yield break;

		_busyLockCount += 1;

		// The previous top menu loses focus before the push, because CurrentMenu changes once the
		// new stack is added.
		if (CurrentMenu != null)
		{
			CurrentMenu.OnLoseFocus();
		}

		// Depth is read before the push, so it reflects the stacks below this menu.
		menu.SetDepth(NextDepth);
		menu.OnActivate();

		menu.DoAnimation(UIMenu.AnimationTypes.Open, skipAnimation);

		List<UIMenu> newHistoryList = new List<UIMenu>();
		newHistoryList.Add(menu);
		openMenus.Add(newHistoryList);

		while (menu.IsInAnimation) yield return null;

		// Focus is granted only if the menu is still active after its open animation, e.g. not if
		// it was closed while the animation ran.
		if (menu.IsMenuActive && !menu.IsDeactivating)
		{
			menu.OnGainFocus();
		}

		_busyLockCount -= 1;
	}

	/// <summary>
	/// Closes the whole stack that contains the menu, wherever the menu sits in it. Only the given
	/// menu animates; afterwards every menu in that stack is removed from history and deactivated,
	/// and the new top menu regains focus.
	/// </summary>
	private IEnumerator CloseMenu_IE(UIMenu menu)
	{
		if (!IsMenuOpen(menu)) yield break;

		_busyLockCount += 1;

		menu.OnLoseFocus();

		menu.OnPrepareDeactivate();
		menu.DoAnimation(UIMenu.AnimationTypes.Close);

		// The stack is removed before the wait, so CurrentMenu already points at the menu below
		// when the animation ends.
		List<UIMenu> historyList = openMenus.Find(x => x.Contains(menu));
		openMenus.Remove(historyList);

		while (menu.IsInAnimation) yield return null;

		for (int i = 0; i < historyList.Count; i++)
		{
			historyList[i].OnRemoveFromHistory();
			historyList[i].OnDeactivate();
		}

		if (CurrentMenu != null)
		{
			CurrentMenu.OnGainFocus();
		}

		_busyLockCount -= 1;
	}

	/// <summary>
	/// Same load-then-act flow as LoadAndOpenMenu_IE, except the menu replaces the current one in
	/// the top stack.
	/// </summary>
	private IEnumerator LoadAndReplaceMenu_IE(UIMenuDefinitions.Menu menu)
	{
		if (!IsUIMenuLoaded(menu))
		{
			yield return this.StartCoroutine(LoadUIMenu_IE(menu));
		}
		UIMenu uiMenu = GetLoadedUIMenu(menu);
		if (uiMenu != null)
		{
			yield return ReplaceMenu(uiMenu);
		}
	}

	/// <summary>
	/// Swaps the top stack's visible menu for toMenu with paired animations. Nothing happens if
	/// fromMenu is not open, including when it is null. With saveHistory the old menu stays below
	/// the new one for Back; otherwise it is removed first.
	/// </summary>
	private IEnumerator ReplaceMenu_IE(UIMenu fromMenu, UIMenu toMenu, bool saveHistory)
	{
		if (IsMenuOpen(fromMenu))
		{
			_busyLockCount += 1;

			fromMenu.OnLoseFocus();
			
			fromMenu.OnPrepareDeactivate();
			fromMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceFromSelf);
			if (!saveHistory)
			{
				// The removal happens before NextDepth is read, so the new menu takes the depth
				// the removed menu had.
				RemoveMenuFromHistory(fromMenu);
			}

			toMenu.SetDepth(NextDepth);
			toMenu.OnActivate();
			toMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceToSelf);
			// Appending makes toMenu the CurrentMenu while fromMenu is still animating out.
			CurrentMenuHistory.Add(toMenu);

			while (fromMenu.IsInAnimation || toMenu.IsInAnimation) yield return null;

			fromMenu.OnDeactivate();
			toMenu.OnGainFocus();
			
			_busyLockCount -= 1;
		}
	}

	/// <summary>
	/// Back within a stack: the top menu animates out with the inverted replace animations while
	/// the one below it animates back in. This needs at least two menus in the top stack.
	/// </summary>
	private IEnumerator PopMenuHistory_IE()
	{
		if (CurrentMenuHistory != null && CurrentMenuHistory.Count > 1)
		{
			_busyLockCount += 1;

			var fromMenu = CurrentMenuHistory[CurrentMenuHistory.Count - 1];
			var toMenu = CurrentMenuHistory[CurrentMenuHistory.Count - 2];

			fromMenu.OnLoseFocus();
			
			fromMenu.OnPrepareDeactivate();
			fromMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceToSelfInverted);
			RemoveMenuFromHistory(fromMenu);

			// Example: with one stack [A, B], removing B leaves NextDepth at 11, so A gets 10, one
			// below the 11 that B received when it replaced A.
			toMenu.SetDepth(NextDepth - 1); // -1 to be beyond closing menu
			toMenu.OnActivate();
			toMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceFromSelfInverted);

			while (fromMenu.IsInAnimation || toMenu.IsInAnimation) yield return null;

			fromMenu.OnDeactivate();
			toMenu.OnGainFocus();

			RemoveMenuFromHistory(fromMenu);

			_busyLockCount -= 1;
		}
	}
	
	/// <summary>
	/// Searches every stack, not just the top one.
	/// </summary>
	public bool IsMenuOpen(UIMenu menu)
	{
		return menu != null && openMenus.Exists(x => x.Contains(menu));
	}

	/// <summary>
	/// An unregistered menu type resolves to null and counts as not open.
	/// </summary>
	public bool IsMenuOpen(UIMenuDefinitions.Menu menu)
	{
		UIMenu uiMenu = GetLoadedUIMenu(menu);
		return IsMenuOpen(uiMenu);
	}

	public void AddToMenuHistory(UIMenuDefinitions.Menu menu)
	{
		UIMenu uiMenu = GetLoadedUIMenu(menu);
		if (uiMenu != null)
		{
			AddToMenuHistory(uiMenu);
		}
	}
	/// <summary>
	/// Inserts the menu just below the visible one, so the next Back reveals it; e.g. history [A,
	/// C] with C visible becomes [A, B, C]. Requires an open stack, since CurrentMenuHistory is
	/// null without one.
	/// </summary>
	public void AddToMenuHistory(UIMenu menu)
	{
		CurrentMenuHistory.Insert(CurrentMenuHistory.Count - 1, menu);
	}

	/// <summary>
	/// The menu is notified even when no stack is open.
	/// </summary>
	private void RemoveMenuFromHistory(UIMenu menu)
	{
		menu.OnRemoveFromHistory();
		if (CurrentMenuHistory != null) CurrentMenuHistory.Remove(menu);
	}

	public Coroutine OpenMenu(UIMenuDefinitions.Menu menu)
	{
		return OpenMenu(menu, false);
	}
	public Coroutine OpenMenu(UIMenuDefinitions.Menu menu, bool skipAnimation)
	{
		return StartCoroutine(LoadAndOpenMenu_IE(menu, skipAnimation));
	}
	public Coroutine OpenMenu(UIMenu menu)
	{
		return OpenMenu(menu, false);
	}
	public Coroutine OpenMenu(UIMenu menu, bool skipAnimation)
	{
		return StartCoroutine(OpenMenu_IE(menu, skipAnimation));
	}
	public Coroutine CloseMenu(UIMenuDefinitions.Menu menu)
	{
		var uiMenu = GetLoadedUIMenu(menu);
		return CloseMenu(uiMenu);
	}
	public Coroutine CloseMenu(UIMenu menu)
	{
		return StartCoroutine(CloseMenu_IE(menu));
	}
	
	public Coroutine ReplaceMenu(UIMenuDefinitions.Menu menu)
	{
		return StartCoroutine(LoadAndReplaceMenu_IE(menu));
	}
	/// <summary>
	/// The replaced menu stays in history (saveHistory is true), so Back returns to it.
	/// </summary>
	public Coroutine ReplaceMenu(UIMenu menu)
	{
		return StartCoroutine(ReplaceMenu_IE(CurrentMenu, menu, true));
	}

	/// <summary>
	/// True only when the top stack holds more than one menu; Back closes a single-menu stack
	/// instead of popping it.
	/// </summary>
	public bool CanGoBack() { return CurrentMenuHistory != null && CurrentMenuHistory.Count > 1; }
	public Coroutine Back() { return Back(false); }
	public Coroutine Back(bool ignoreConfirmation) { return StartCoroutine(Back_IE(ignoreConfirmation)); }
	/// <summary>
	/// Menus listed in ConfirmationNeededMenus first ask through a YES/NO dialog and go back only
	/// on YES; any other result leaves navigation unchanged.
	/// </summary>
	private IEnumerator Back_IE(bool ignoreConfirmation)
	{
		if (!ignoreConfirmation && ConfirmationNeededMenus.Contains(MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu.MenuType))
		{
			DialogManager.OpenDialog_YESNO(Localization.Get("Dialog_ExitMenu_Confirmation"), null, null);
			while (MonoSingleton<DialogManager>.GetInstance.YESNOController.IsOpen) yield return null;

			if (MonoSingleton<DialogManager>.GetInstance.YESNOController.LastResult == DialogYESNOController.Results.YES)
			{
				yield return executeBack();
			}
		}
		else
		{
			yield return executeBack();
		}
	}

	/// <summary>
	/// OnBack subscribers are notified before the transition starts. A stack with several menus is
	/// popped; otherwise the current menu is closed, which removes its stack.
	/// </summary>
	private Coroutine executeBack()
	{
		if (OnBack != null) OnBack();
		if (CurrentMenuHistory != null && CurrentMenuHistory.Count > 1)
		{
			return StartCoroutine(PopMenuHistory_IE());
		}
		else
		{
			return CloseCurrentMenu();
		}
	}

	/// <summary>
	/// Returns null when no menu is open.
	/// </summary>
	public Coroutine CloseCurrentMenu()
	{
		if (CurrentMenu != null)
		{
			return CloseMenu(CurrentMenu);
		}
		return null;
	}

	/// <summary>
	/// Closes every stack at once: the top menu of each stack is collected, newest stack first, and
	/// all are closed concurrently, with CloseMenu_IE taking the rest of each stack along.
	/// </summary>
	private IEnumerator CloseAllMenus_IE()
	{
		_busyLockCount += 1;

		// close the last menu of each list
		List<UIMenu> menuToClose = new List<UIMenu>();
		for (int i = openMenus.Count - 1; i >= 0; i--)
		{
			menuToClose.Add(openMenus[i][openMenus[i].Count - 1]);
		}
		for (int i = 0; i < menuToClose.Count; i++)
		{
			StartCoroutine(CloseMenu_IE(menuToClose[i]));
		}

		// wait for all animations to finish
		while (menuToClose.Exists(x => x.IsInAnimation)) yield return null;

		_busyLockCount -= 1;
	}

	public Coroutine CloseAllMenus()
	{
		return StartCoroutine(CloseAllMenus_IE());
	}

	/// <summary>
	/// Routes the back button and is skipped while a transition runs or any dialog is open. A
	/// focused menu goes back when its stack has several menus or other stacks are open. For a
	/// single remaining menu, MainScene returns to Home, or offers to exit when already on Home; in
	/// other scenes the menu is closed. With no menu open, the exit dialog is offered. Each handled
	/// case consumes the button event.
	/// </summary>
	private void Update()
	{
		if (InputManager.PressedBackButton() && !IsBusy && !DialogManager.HasAnyDialogOpen())
		{
			if (CurrentMenu != null && CurrentMenu.HasFocus)
			{
				if (CanGoBack() || openMenus.Count > 1)
				{
					Back();
					InputManager.EatBackButtonEvent();
				}
				else if (openMenus.Count == 1)
				{
					if (SceneHelper.IsCurrentSceneName("MainScene"))
					{
						if (CurrentMenu.MenuType != UIMenuDefinitions.Menu.Home)
						{
							StartCoroutine(BackToHome_IE());
							InputManager.EatBackButtonEvent();
						}
						else
						{
							OpenExitDialog();
							InputManager.EatBackButtonEvent();
						}
					}
					else
					{
						Back();
						InputManager.EatBackButtonEvent();
					}
				}
			}
			else if (CurrentMenu == null)
			{
				OpenExitDialog();
				InputManager.EatBackButtonEvent();
			}
		}
	}

	/// <summary>
	/// Does nothing until WorldManager is ready. In TopScene or MainScene it asks before calling
	/// Application.Quit; in BattleScene the press goes to PauseController instead.
	/// </summary>
	private void OpenExitDialog()
	{
		if (WorldManager.GetInstance.IsReady)
		{
			if (SceneHelper.IsCurrentSceneName("TopScene") ||
				SceneHelper.IsCurrentSceneName("MainScene"))
			{
				DialogManager.OpenDialog_YESNO(
					Localization.Get("Dialog_Game_Exit"),
					Application.Quit,
					null
				);
			}
			if (SceneHelper.IsCurrentSceneName("BattleScene"))
			{
				PauseController.OnPressed_BackButton();
			}
		}
	}

	/// <summary>
	/// Waits for all stacks to close before opening Home; the open itself is not awaited.
	/// </summary>
	private IEnumerator BackToHome_IE()
	{
		yield return UIMenuManager.GetInstance.CloseAllMenus();
		UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
	}
}
