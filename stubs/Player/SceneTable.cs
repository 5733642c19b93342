// Stand-in for the engine's scene files: the scenes in build order, the components their root
// objects hold, and the scene data that the game's code reads (animator transitions). A class not
// yet in the build is named here and reported when the table is read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class SceneTable
	{
		static readonly string[][] Scenes =
		{
			new[] { "TopScene", "UnityEngine.Camera", "LoginSceneController", "AdIDManager", "AdjustStarter", "SmartBeatManager" },
			// The event system is on BaseContainer's object, which outlives the scene loads as the
			// base scene's other objects do.
			new[] { "BaseScene", "BaseContainer+SaveManager+TutorialManager+AssetBundleDownloader+InputManager+UnityEngine.EventSystems.EventSystem", "ApplicationManager", "ScreenManager", "InputLocker", "WorldManager", "UIMenuManager", "SoundManager", "ChallengeManager", "DebugMenu+HUDFPS+UnityEngine.GUIText" },
			new[] { "BaseDialogScene", "DialogManager" },
			new[] { "LoadingScene", "UnityEngine.Camera", "LoadingSceneController" },
			new[] { "ResetScene", "UnityEngine.Camera", "ResetSceneController" },
			new[] { "MaintenanceScene", "UnityEngine.Camera" },
			new[] { "AssetBundleScene", "UnityEngine.Camera", "AssetBundleSceneController" },
			new[] { "MainUI_SubGame_CharacterSelectionScene", "UIScene", "UIMenu+MainUI_CharacterSelectionController", "MainUI_CharacterStatusSettingController" },
			new[] { "MainScene", "UnityEngine.Camera", "MainSceneController", "MainSceneSaveCheckController", "MainSceneBGController", "MainSceneAccessoryController", "BannerManager", "CommonRessourceHolder", "MainUI_CardEntryContainer", "MainUI_GadgetEntryContainer", "MainUI_UserInfoController", "ADVCheckController", "SubGameManager", "MainUI_PortalController", "TutorialUIController", "SubTutorial_DeckEdit", "BattleQuestStarter+APIGenericController", "UIMenuPreloader" },
			new[] { "BattleScene", "UnityEngine.Camera", "BattleSceneController", "BattleGameManager", "BattlePhaseManager", "BattleMapLoader", "PlayerManager", "PlayerLoader", "EnemyLoader", "EnemyManager", "NetworkPlayerLoader", "NetworkEnemyLoader", "BattleNetworkManager", "BattleCameraController", "BattleUIController", "BattleCutInManager", "BattleFXManager", "BattleStatisticsManager", "BattleDropManager", "BattleSubMissionManager", "BattleLogManager+BattleLogWriter", "EndGameWatcher", "ContinueController", "BattleQuestEnder+APIGenericController", "BattleVictoryAnimationController", "DamageManager", "SkyboxLoader", "DirectionalArrowController", "TutorialUIController", "BattleTutorialManager", "PlayerDeck", "EntityContainer+EntityContainer_Loader+EntityContainer_Input" },
			new[] { "BattleUIDebugScene", "BattleDebugUIController" },
			new[] { "MainUI_HomeScene", "UIScene", "UIHomeAnimator", "Home3DController+MainUI_HomeTapController" },
			new[] { "BattleResultScene", "UnityEngine.Camera", "BattleResultSceneController", "DropController", "SubMissionResultController", "HeroPointController", "PlayerLuckRewardEntry", "TutorialUIController", "CommonRessourceHolder" },
			new[] { "RefreshAPIScene", "UnityEngine.Camera", "AssetBundleSceneController" },
		};

		static readonly Dictionary<string, Action<Scene>> Configurations = new Dictionary<string, Action<Scene>>
		{
			{ "TopScene", ConfigureSmartBeat },
			{ "BaseScene", ConfigureScreenFade },
			{ "BaseDialogScene", scene => { ConfigureLoginBonus(scene); JoinFavoriteToggles(scene); } },
			{ "ResetScene", KeepResetController },
			{ "MainScene", scene => { ConfigureBoxEntries(scene); AddToEach<UIMenuPreloader>(scene, preloader => preloader.Menus = PreloadedMenus); } },
			{ "BattleScene", ConfigureBattleScene },
			{ "BattleUIDebugScene", ConfigureBattleDebugUI },
			{ "BattleResultScene", ConfigureResultEntries },
			{ "MainUI_SubGame_CharacterSelectionScene", ConfigureLessonArea },
			{ "MainUI_SubGame_SlotSelectionScene", scene => AddToEach<MainUI_SubGame_SlotSelectionController>(scene, slots => AddTexts(slots, slots.SlotTexts, 2)) },
			{ "MainUI_SubGame_TimeSelectionScene", scene => AddToEach<MainUI_SubGame_TimeSelectionController>(scene, times => AddTexts(times, times.TimeTexts, 2)) },
			{ "MainUI_HomeScene", ConfigureHome },
			{ "MainUI_GashaScene", ConfigureGachaEntries },
			{ "MainUI_MatchmakingScene", ConfigureMatchmakingEntries },
			{ "MainUI_Combine_BaseSelectionScene", WireObjectConfirmations },
			{ "MainUI_Evolution_BaseSelectionScene", WireObjectConfirmations },
			{ "MainUI_Deck_ObjectSelectionScene", WireObjectConfirmations },
			{ "MainUI_DeckEditionScene", ConfigureDeckEdition },
			{ "MainUI_CombineScene", ConfigureCombine },
			{ "MainUI_GashaResultScene", scene => AddToEach<MainUI_GachaResultEntry>(scene, entry => entry.gameObject.AddComponent<Animator>()) },
		};

		/// <summary>
		/// The controller (the menu's AUIMenuEventListener) that each menu's object holds beside its
		/// UIMenu, in the MainUI_*Scene that UIMenuDefinitions.SceneForMenus names for it.
		/// </summary>
		static readonly Dictionary<string, string> MenuControllers = new Dictionary<string, string>
		{
			{ "Inventory", "MainUI_InventoryController" },
			{ "SortCard", "MainUI_CardSortController" },
			{ "SortGadget", "MainUI_GadgetSortController" },
			{ "Sell", "MainUI_SellController" },
			{ "SellRarityConfirm", "MainUI_SellRarityConfirmController" },
			{ "CardBoxExtension", "MainUI_CardBoxExtensionController+APIGenericController" },
			{ "GadgetBoxExtension", "MainUI_GadgetBoxExtensionController+APIGenericController" },
			{ "Combine_BaseSelection", "MainUI_Combine_BaseSelectionController" },
			{ "Evolution_BaseSelection", "MainUI_Evolution_BaseSelectionController" },
			{ "SupportSelection", "MainUI_SupportSelectionController" },
			{ "UserNameChange", "MainUI_UserNameChangeController" },
			{ "CardCollection", "MainUI_CardCollectionController" },
			{ "Combine_Combine", "MainUI_CombineController" },
			{ "Combine_MaterialSelection", "MainUI_Combine_MaterialSelectionController" },
			{ "Evolution", "MainUI_EvolutionController" },
			{ "DeckSelection", "MainUI_DeckSelectionController" },
			{ "Deck_ObjectSelection", "MainUI_Deck_ObjectSelectionController" },
			{ "QuestCategory", "MainUI_QuestCategoryController" },
			{ "ChapterSelection", "MainUI_ChapterSelectionController" },
			{ "AreaSelection", "MainUI_AreaSelectionController" },
			{ "QuestSelection", "MainUI_QuestSelectionController" },
			{ "QuestConfirmation", "MainUI_QuestConfirmationController" },
			{ "Matchmaking", "MainUI_MatchmakingController" },
			{ "Multi_DeckSelection", "MainUI_Multi_DeckSelectionController" },
			{ "Multi_QuestCategory", "MainUI_Multi_QuestCategoryController" },
			{ "Multi_RoomCodeInput", "MainUI_Multi_RoomCodeInputController" },
			{ "ADVSelection", "MainUI_ADVSelectionController" },
			{ "Gasha", "MainUI_GachaController" },
			{ "GashaResult", "MainUI_GachaResultController" },
			{ "Shop", "MainUI_ShopController" },
			{ "ExchangePoint", "MainUI_ExchangePointController+APIGenericController" },
			{ "Friend", "MainUI_FriendController" },
			{ "FriendList", "MainUI_FriendListController" },
			{ "Present", "MainUI_PresentController" },
			{ "Challenge", "MainUI_ChallengeController" },
			{ "UserStatus", "MainUI_UserStatusController" },
			{ "SubGame_SlotSelection", "MainUI_SubGame_SlotSelectionController" },
			{ "SubGame_TimeSelection", "MainUI_SubGame_TimeSelectionController" },
			{ "SubGame_Result", "MainUI_SubGame_ResultController" },
			{ "SubGame_SlotDetail", "MainUI_SubGame_SlotDetailController" },
			{ "CombineEvolAnimation", "MainUI_CombineEvolAnimationController" },
			{ "CardMenu", "MainUI_CardMenuController" },
			{ "DeckEdition", "MainUI_DeckEditionController" },
			{ "Menu", "MainUI_MenuController" },
			{ "Terms", "MainUI_TermsController" },
		};

		/// <summary>
		/// The menus whose object is a UIMenuTweener (its transition for opening and closing; a
		/// replace slides), not a plain UIMenu.
		/// </summary>
		static readonly Dictionary<UIMenuDefinitions.Menu, UIMenuTweener.TweenTransitionTypes> TweenedMenus = new Dictionary<UIMenuDefinitions.Menu, UIMenuTweener.TweenTransitionTypes>
		{
			{ UIMenuDefinitions.Menu.Menu, UIMenuTweener.TweenTransitionTypes.Scale },
		};

		/// <summary>The menus MainScene's UIMenuPreloader loads with the scene.</summary>
		static readonly UIMenuDefinitions.Menu[] PreloadedMenus = { UIMenuDefinitions.Menu.Menu };

		/// <summary>Registers every scene with the engine; answers the classes not yet in the build.</summary>
		public static List<string> Register()
		{
			var missing = new List<string>();
			foreach (string[] scene in Scenes)
			{
				Action<Scene> configure;
				Configurations.TryGetValue(scene[0], out configure);
				SceneManager.RegisterScene(scene[0], HoldPrefabs + configure + CoverScreen + NestShownParts + ColourPageIcons, Resolve(scene[0], scene.Skip(1), missing));
			}
			RegisterStages(missing);
			foreach (var menuScene in UIMenuDefinitions.SceneForMenus.GroupBy(entry => entry.Value))
			{
				if (Scenes.Any(scene => scene[0] == menuScene.Key))
					continue;
				var roots = new List<string> { "UIScene" };
				foreach (var entry in menuScene)
				{
					string controller;
					string menu = TweenedMenus.ContainsKey(entry.Key) ? "UIMenuTweener" : "UIMenu";
					roots.Add(MenuControllers.TryGetValue(entry.Key.ToString(), out controller) ? menu + "+" + controller : menu);
				}
				UIMenuDefinitions.Menu[] menus = menuScene.Select(entry => entry.Key).ToArray();
				Action<Scene> configure;
				Configurations.TryGetValue(menuScene.Key, out configure);
				SceneManager.RegisterScene(menuScene.Key, scene => { HoldPrefabs(scene); SetMenuTypes(scene, menus); ColourPageIcons(scene); NestShownParts(scene); configure?.Invoke(scene); }, Resolve(menuScene.Key, roots, missing));
			}
			return missing;
		}

		/// <summary>The components of each root ("A+B" is one object holding A and B); reports those not in the build.</summary>
		static Type[][] Resolve(string scene, IEnumerable<string> roots, List<string> missing)
		{
			var game = typeof(SimpleSingleton<>).Assembly;
			var resolved = new List<Type[]>();
			foreach (string root in roots)
			{
				var components = new List<Type>();
				foreach (string name in root.Split('+'))
				{
					Type type = game.GetType(name) ?? typeof(Camera).Assembly.GetType(name);
					if (type == null)
						missing.Add(scene + "/" + name);
					else
						components.Add(type);
				}
				if (components.Count > 0)
					resolved.Add(components.ToArray());
			}
			return resolved.ToArray();
		}

		/// <summary>Each menu object of a MainUI_*Scene gets its menu type, in the order the table lists them, and its Canvas.</summary>
		static void SetMenuTypes(Scene scene, UIMenuDefinitions.Menu[] menus)
		{
			UIMenu[] uiMenus = scene.GetRootGameObjects().Select(root => root.GetComponent<UIMenu>()).Where(menu => menu != null).ToArray();
			for (int i = 0; i < uiMenus.Length; i++)
			{
				uiMenus[i].MenuType = menus[i];
				// The menu's own Canvas, which UIMenu disables while the menu is closed.
				uiMenus[i].Canvas = uiMenus[i].gameObject.AddComponent<Canvas>();
				uiMenus[i].MenuEventListener = uiMenus[i].GetComponent<AUIMenuEventListener>();
				var tweener = uiMenus[i] as UIMenuTweener;
				if (tweener != null)
				{
					tweener.OpenTransition = tweener.CloseTransition = TweenedMenus[menus[i]];
					tweener.ReplaceFromSelf = tweener.ReplaceToSelf = UIMenuTweener.TweenTransitionTypes.Translate;
				}
			}
		}

		/// <summary>
		/// The lesson panel shared by the character and time menus (SubGame_CommonAreaController):
		/// its canvas group and follow target, and the status model it copies (a
		/// MainUI_CharacterStatusSettingController).
		/// </summary>
		static void ConfigureLessonArea(Scene scene)
		{
			SetMenuTypes(scene, new[] { UIMenuDefinitions.Menu.SubGame_CharacterSelection });
			GameObject status = scene.GetRootGameObjects().First(root => root.GetComponent<MainUI_CharacterStatusSettingController>() != null);
			status.SetActive(false);
			AddToEach<SubGame_CommonAreaController>(scene, area =>
			{
				area.gameObject.AddComponent<CanvasGroup>();
				area.gameObject.AddComponent<FollowTransform>();
				typeof(SubGame_CommonAreaController).GetField("characterStatusModel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(area, status);
			});
		}

		/// <summary>
		/// The home menu: its models' turntable stands 5 m in front of the main camera; its banner
		/// (a picture under GameConfig.BannerURL) opens the first gacha.
		/// </summary>
		static void ConfigureHome(Scene scene)
		{
			SetMenuTypes(scene, new[] { UIMenuDefinitions.Menu.Home });
			AddToEach<Home3DController>(scene, home => home.transform.position = new Vector3(0f, 0f, 5f));
			AddToEach<MainUI_HomeBannerController>(scene, banners => banners.Banners.Add(new MainUI_HomeBannerController.HomeBanner { ImageName = "gacha_1.png", Menu = UIMenuDefinitions.Menu.Gasha, ParameterID = 1 }));
		}

		/// <summary>A paged scroll view's page icon has its off colour (a hex string), as the inspector holds it.</summary>
		static void ColourPageIcons(Scene scene)
		{
			AddToEach<UIScrollRectSubDivision>(scene, pages => pages._icon_obj._icon_offcolor = "#808080");
		}

		/// <summary>SmartBeatManager's keys, as the inspector holds them: a placeholder, for the SDK's stand-in.</summary>
		static void ConfigureSmartBeat(Scene scene)
		{
			AddToEach<SmartBeatManager>(scene, smartBeat =>
			{
				smartBeat._sb_data.Dev_AndroidApiKey = "placeholder-smartbeat-key";
				smartBeat._sb_data.Rel_AndroidApiKey = "placeholder-smartbeat-key";
			});
		}

		/// <summary>
		/// The combine menu's stat rows (MainUI_CombineController.ValueHolder structs: the new value,
		/// the gain, its "+" label and the arrow), which the engine's filling leaves out, being structs.
		/// </summary>
		static void ConfigureCombine(Scene scene)
		{
			AddToEach<MainUI_CombineController>(scene, combine =>
			{
				foreach (System.Reflection.FieldInfo field in typeof(MainUI_CombineController).GetFields().Where(f => f.FieldType == typeof(MainUI_CombineController.ValueHolder)))
				{
					var row = new GameObject(field.Name);
					row.transform.SetParent(combine.transform, false);
					object holder = field.GetValue(combine);
					foreach (System.Reflection.FieldInfo member in typeof(MainUI_CombineController.ValueHolder).GetFields())
					{
						var part = new GameObject(member.Name);
						part.transform.SetParent(row.transform, false);
						member.SetValue(holder, part.AddComponent(member.FieldType));
					}
					((MainUI_CombineController.ValueHolder)holder).AddValueStatic.text = "+";
					field.SetValue(combine, holder);
				}
			});
		}

		/// <summary>Gives a menu's list of texts (one per slot or time on its panel) that many texts.</summary>
		static void AddTexts(Component menu, List<UnityEngine.UI.Text> texts, int count)
		{
			for (int i = 0; i < count; i++)
			{
				var text = new GameObject("Text" + i).AddComponent<UnityEngine.UI.Text>();
				text.transform.SetParent(menu.transform, false);
				texts.Add(text);
			}
		}

		/// <summary>
		/// The objects that block the pointer over the whole screen when shown: the tutorial's input
		/// block and the input locker's canvas each hold a raycast target stretched over the screen.
		/// </summary>
		static void CoverScreen(Scene scene)
		{
			var blocks = new List<GameObject>();
			AddToEach<TutorialUIController>(scene, tutorial => blocks.Add(tutorial.InputBlock));
			AddToEach<InputLocker>(scene, locker => blocks.Add(locker.LockCanvas.gameObject));
			foreach (GameObject block in blocks)
			{
				var rect = (RectTransform)block.AddComponent<UnityEngine.UI.Image>().transform;
				rect.anchorMin = Vector2.zero;
				rect.anchorMax = Vector2.one;
			}
		}

		/// <summary>
		/// What a controller shows and hides with another object is under it: the tutorial's texts in
		/// their frames, the inventory's lists under their visibility tweeners, the exchange's lists in
		/// their tabs' views, the continue's count in its panel (hidden until it opens); the card and
		/// gadget containers' holder, where their entries wait while no list shows them, is hidden.
		/// </summary>
		static void NestShownParts(Scene scene)
		{
			AddToEach<TutorialUIController>(scene, tutorial =>
			{
				tutorial.DialogText.transform.SetParent(tutorial.DialogFrame.transform, false);
				tutorial.InputHelperText.transform.SetParent(tutorial.InputHelper.transform, false);
			});
			AddToEach<MainUI_InventoryController>(scene, inventory =>
			{
				inventory.CardInventory.transform.SetParent(inventory.CardInventoryVisibility.transform, false);
				inventory.GadgetInventory.transform.SetParent(inventory.GadgetInventoryVisibility.transform, false);
			});
			AddToEach<MainUI_ExchangePointController>(scene, exchange =>
			{
				Func<string, object> field = name => typeof(MainUI_ExchangePointController).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(exchange);
				foreach (string tab in new[] { "Chara", "Gadget", "Item" })
					((Transform)field("entry" + tab + "Holder")).SetParent(((GameObject)field(tab + "View")).transform, false);
			});
			AddToEach<ContinueController>(scene, continues =>
			{
				continues.RemainingText.transform.SetParent(continues.Panel.transform, false);
				continues.Panel.SetActive(false);
			});
			AddToEach<MainUI_CardEntryContainer>(scene, container => container.Holder.gameObject.SetActive(false));
			AddToEach<MainUI_GadgetEntryContainer>(scene, container => container.Holder.gameObject.SetActive(false));
		}

		/// <summary>Calls add on each component of that type in the scene's objects.</summary>
		static void AddToEach<T>(Scene scene, Action<T> add) where T : Component
		{
			foreach (GameObject root in scene.GetRootGameObjects())
				foreach (T component in root.GetComponentsInChildren<T>(true))
					add(component);
		}

		/// <summary>
		/// A field named "...Prefab" (of any component of the scene) holds a prefab, which is no object
		/// of the scene: its blank object is held under an inactive object, so it runs nothing and is
		/// not drawn, while it stays active itself, so that its clones start active, as clones of a
		/// prefab asset do.
		/// </summary>
		static void HoldPrefabs(Scene scene)
		{
			foreach (Component component in scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<Component>(true)).ToList())
				foreach (System.Reflection.FieldInfo field in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				{
					var prefab = field.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) ? field.GetValue(component) as Component : null;
					if (prefab == null)
						continue;
					Transform holder = component.transform.Find("Prefabs");
					if (holder == null)
					{
						holder = new GameObject("Prefabs").transform;
						holder.SetParent(component.transform, false);
						holder.gameObject.SetActive(false);
					}
					prefab.transform.SetParent(holder, false);
					prefab.gameObject.SetActive(true);
				}
		}

		/// <summary>
		/// A confirmation pop-up's OnConfirm calls the OnConfirmEntry(AEntityData_Leveled) of the
		/// component holding it, as the inspector joins them.
		/// </summary>
		static void WireObjectConfirmations(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
				foreach (Component component in root.GetComponents<Component>())
				{
					var confirm = component.GetType().GetMethod("OnConfirmEntry", new[] { typeof(Models.AEntityData_Leveled) });
					if (confirm == null)
						continue;
					foreach (System.Reflection.FieldInfo field in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
					{
						var popUp = field.GetValue(component) as UIObjectConfirmationPopUp;
						if (popUp != null)
							popUp.OnConfirm.AddListener((UnityEngine.Events.UnityAction<Models.AEntityData_Leveled>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<Models.AEntityData_Leveled>), component, confirm));
					}
				}
		}

		/// <summary>The card and gadget icons' lock overlays are Images (they catch the taps on a locked icon).</summary>
		static void ConfigureBoxEntries(Scene scene)
		{
			AddToEach<UICardEntry>(scene, entry =>
			{
				foreach (GameObject overlay in new[] { entry.Lock_InDeck, entry.Lock_InFavorite, entry.Lock_Base, entry.Lock_Material, entry.Lock_Luck, entry.Lock_Same })
					overlay.AddComponent<UnityEngine.UI.Image>();
			});
			AddToEach<UIGadgetEntry>(scene, entry =>
			{
				foreach (GameObject overlay in new[] { entry.Lock_InDeck, entry.Lock_InFavorite, entry.Lock_Base, entry.Lock_Material })
					overlay.AddComponent<UnityEngine.UI.Image>();
			});
			// The tutorial's tap targets: an icon's tap and the bar's character button.
			AddToEach<UIGadgetEntry>(scene, entry => PersistentClick.Join(entry.gameObject, entry, "OnTap"));
			AddToEach<MainUI_PortalController>(scene, portal => PersistentClick.Join(portal.CharacterButton.gameObject, portal, "OnTap_Character"));
		}

		/// <summary>
		/// A deck slot's gadget places (the tutorial's tap targets), each calling OnTap_SubCard with
		/// its index.
		/// </summary>
		static void ConfigureDeckEdition(Scene scene)
		{
			AddToEach<MainUI_Deck_CharacterEntry>(scene, entry =>
			{
				for (int i = entry.SubCardEntryHolders.Count; i < MainUI_Deck_CharacterEntry.MaxSubCards; i++)
				{
					var holder = new GameObject("SubCardEntryHolder" + i);
					holder.transform.SetParent(entry.transform, false);
					PersistentClick.Join(holder, entry, "OnTap_SubCard", i);
					entry.SubCardEntryHolders.Add(holder.transform);
				}
			});
		}

		/// <summary>
		/// The result screen's rows as its prefab holds them: three sub-mission rows (made like the drop
		/// row) and four player luck rows, under their controller; the prefabs it instantiates kept
		/// under an inactive holder, as prefab assets are; the no-drop icon hidden until shown.
		/// </summary>
		static void ConfigureResultEntries(Scene scene)
		{
			GameObject[] roots = scene.GetRootGameObjects();
			var missions = roots.Select(root => root.GetComponent<SubMissionResultController>()).First(c => c != null);
			var drops = roots.Select(root => root.GetComponent<DropController>()).First(c => c != null);
			var luck = roots.Select(root => root.GetComponent<PlayerLuckRewardEntry>()).First(c => c != null);
			roots.Select(root => root.GetComponent<BattleResultSceneController>()).First(c => c != null).NoDropIcon.SetActive(false);
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			foreach (Component prefab in new Component[] { drops.BattleResultEntryPrefab, luck.CardEntryPrefab, luck.LuckRewardEntry })
				prefab.transform.SetParent(prefabs.transform, false);
			for (int i = 0; i < 3; i++)
			{
				var row = new GameObject("SubMissionResultEntry").AddComponent<SubMissionResultEntry>();
				row.transform.SetParent(missions.transform, false);
				row.GenericEntryPrefab = drops.BattleResultEntryPrefab.GenericEntryPrefab;
				row.EntryHolder = row.transform;
				missions.SubMissionsEntries.Add(row);
			}
			luck.transform.SetParent(missions.transform, false);
			missions.PlayerLuckEntries.Add(luck);
			for (int i = 1; i < 4; i++)
				missions.PlayerLuckEntries.Add(UnityEngine.Object.Instantiate(luck, missions.transform));
		}

		/// <summary>A gacha page's period label has its Text child; a price button shows an Image.</summary>
		static void ConfigureGachaEntries(Scene scene)
		{
			AddToEach<MainUI_GachaEntry>(scene, entry => new GameObject("Text", typeof(UnityEngine.UI.Text)).transform.SetParent(entry.GachaPeriod.transform, false));
			AddToEach<MainUI_GachaButtonEntry>(scene, entry => entry.Button.gameObject.AddComponent<UnityEngine.UI.Image>());
		}

		/// <summary>The matchmaking menu's four player slots, each with its name text.</summary>
		static void ConfigureMatchmakingEntries(Scene scene)
		{
			AddToEach<MainUI_MatchmakingController>(scene, menu =>
			{
				for (int i = 0; i < 4; i++)
				{
					var entry = new GameObject("MatchmakingEntry" + i).AddComponent<MatchmakingEntryController>();
					entry.transform.SetParent(menu.transform, false);
					entry.NameText = new GameObject("Name", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
					entry.NameText.transform.SetParent(entry.transform, false);
					menu.MatchmakingEntries.Add(entry);
				}
			});
		}

		/// <summary>
		/// The login bonus dialog's windows: each window's parent holds its containers and title
		/// picture (so that the dialog shows one window at a time); the normal window's second part
		/// counts the days in a row.
		/// </summary>
		static void ConfigureLoginBonus(Scene scene)
		{
			AddToEach<DialogLoginBonusController>(scene, dialog =>
			{
				Func<string, object> field = name => typeof(DialogLoginBonusController).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
				var windows = new Dictionary<string, string[]>
				{
					{ "nomalLoginParent", new[] { "totalLogin", "continueLogin", "NormalLoginTexture" } },
					{ "comebackLoginParent", new[] { "comebackLogin", "ComebackLoginTexture" } },
					{ "campaignLoginParent", new[] { "campaignLogin", "campainLoginTexture" } },
				};
				foreach (var window in windows)
				{
					var parent = (GameObject)field(window.Key);
					foreach (string part in window.Value)
						((Component)field(part)).transform.SetParent(parent.transform, false);
				}
				((LoginBonusNomalContainer)field("continueLogin")).BonusType = Models.MasterData_LoginBonus.BonusType.ContinueLoginCount;
			});
		}

		/// <summary>The card and gadget details' favourite toggles call their dialog's OnToggle, as the inspector joins them.</summary>
		static void JoinFavoriteToggles(Scene scene)
		{
			AddToEach<DialogCardDetailController>(scene, details => details.FavoriteToggle.onValueChanged.AddListener(details.OnToggle));
			AddToEach<DialogGadgetDetailController>(scene, details => details.FavoriteToggle.onValueChanged.AddListener(details.OnToggle));
		}

		/// <summary>The reset controller's own object is in its NotResetList, so that it survives to reload scene 0.</summary>
		static void KeepResetController(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				var reset = root.GetComponent<ResetSceneController>();
				if (reset != null)
					reset.NotResetList.Add(root);
			}
		}

		/// <summary>
		/// The screen overlay's animator: FadeIn true plays "FadeIn", false plays "FadeOut"; it runs on
		/// unscaled time, so that a scene change fades while the game is paused (a battle left from its
		/// dialog or pause).
		/// </summary>
		static void ConfigureScreenFade(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				var screen = root.GetComponent<ScreenManager>();
				if (screen == null)
					continue;
				var controller = new RuntimeAnimatorController();
				controller.AddTransition("FadeIn", true, "FadeIn");
				controller.AddTransition("FadeIn", false, "FadeOut");
				screen.ScreenAnimator.runtimeAnimatorController = controller;
				screen.ScreenAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
			}
		}
	
		/// <summary>
		/// The battle scene, whose prefabs (the deck and entity container roots are the loaders'
		/// prefabs) HoldPrefabs holds: the deck prefab has its PhotonView. The camera object has its
		/// Rigidbody and the clip camera's target its Camera, as in the scene; the loaders' objects hold
		/// scene views with fixed view ids (NetworkManager's is 1).
		/// </summary>
		static void ConfigureBattleScene(Scene scene)
		{
			AddToEach<PlayerDeck>(scene, deck => deck.gameObject.AddComponent<PhotonView>());
			AddToEach<EntityContainer_Loader>(scene, loader =>
			{
				// The entity prefab holds the controllers EntityController finds on its object.
				GameObject entity = loader.EntityPrefab.gameObject;
				foreach (System.Reflection.PropertyInfo property in typeof(EntityController).GetProperties())
					if (typeof(Component).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsAbstract && property.PropertyType != typeof(Transform) && entity.GetComponent(property.PropertyType) == null)
						entity.AddComponent(property.PropertyType);
			});
			AddToEach<BattleCameraController>(scene, camera => camera.BattleCameraObject.AddComponent<Rigidbody>().isKinematic = true);
			AddToEach<CameraBehaviour_Animation>(scene, clip => clip.CameraTargetTransform.gameObject.AddComponent<Camera>());
			AddToEach<NetworkPlayerLoader>(scene, loader => loader.gameObject.AddComponent<PhotonView>().viewID = 2);
			AddToEach<NetworkEnemyLoader>(scene, loader => loader.gameObject.AddComponent<PhotonView>().viewID = 3);
			// The battle tutorials' tap targets: the input mode button and the skill buttons; the
			// character panel. The button (top right) and the panel (bottom left) show an image.
			BattleGameManager game = scene.GetRootGameObjects().Select(root => root.GetComponent<BattleGameManager>()).First(c => c != null);
			AddToEach<BattleUIController>(scene, ui => PersistentClick.Join(ui.InputModeContainer.gameObject, game, "SwitchToNextInputType"));
			AddToEach<PlayerUIController>(scene, panel => PersistentClick.Join(panel.gameObject, panel, "OnTap_Switch"));
			AddToEach<BattleUIController>(scene, ui => PlaceImage(ui.InputModeContainer.gameObject, Vector2.one, new Vector2(100f, 100f), new Vector2(-20f, -20f)));
			AddToEach<PlayerUIController>(scene, panel => PlaceImage(panel.gameObject, Vector2.zero, new Vector2(240f, 100f), new Vector2(20f, 20f)));
			AddToEach<SkillUIController>(scene, skill => PersistentClick.Join(skill.gameObject, skill, "OnTap_Skill"));
			AddToEach<BattleCutInManager>(scene, PlaceCutIns);
		}

		/// <summary>An image of that size on the object, in that corner of its parent (anchor and pivot), set off by offset.</summary>
		static void PlaceImage(GameObject go, Vector2 corner, Vector2 size, Vector2 offset)
		{
			var rect = (RectTransform)go.AddComponent<UnityEngine.UI.Image>().transform;
			rect.anchorMin = rect.anchorMax = rect.pivot = corner;
			rect.sizeDelta = size;
			rect.anchoredPosition = offset;
		}

		/// <summary>
		/// The cut-ins the manager's abstract fields name, each an object of its own under it, played by
		/// its Animator's state (a blank clip: one second): the intro one with the quest's objective.
		/// </summary>
		static void PlaceCutIns(BattleCutInManager cutIns)
		{
			foreach (System.Reflection.FieldInfo field in typeof(BattleCutInManager).GetFields())
			{
				if (field.FieldType != typeof(ACutInController) || field.GetValue(cutIns) != null)
					continue;
				var cutIn = new GameObject(field.Name);
				cutIn.transform.SetParent(cutIns.transform, false);
				CutInController_Animator controller;
				if (field.Name == "IntroCutIn")
				{
					var intro = cutIn.AddComponent<CutInController_Intro>();
					intro.ObjectiveContainer = new GameObject("ObjectiveContainer");
					intro.ObjectiveContainer.transform.SetParent(cutIn.transform, false);
					intro.ObjectiveText = new GameObject("ObjectiveText").AddComponent<UnityEngine.UI.Text>();
					intro.ObjectiveText.transform.SetParent(intro.ObjectiveContainer.transform, false);
					controller = intro;
				}
				else
					controller = cutIn.AddComponent<CutInController_Animator>();
				controller.Animator = cutIn.AddComponent<Animator>();
				field.SetValue(cutIns, controller);
			}
		}

		/// <summary>The debug overlay has its command display on; the console shows it (CommandQueueConsole).</summary>
		static void ConfigureBattleDebugUI(Scene scene)
		{
			AddToEach<BattleDebugUIController>(scene, overlay =>
			{
				overlay.IsCommandDisplayActive = true;
				overlay.gameObject.AddComponent<CommandQueueConsole>();
			});
		}

		/// <summary>
		/// A stage scene per row of the server master's "Maps" (scene name = map_id, as
		/// BattleScenes/Stages/{map_id}/{map_id} or BattleScenes/VictoryStages/{id}/{id} name it): four
		/// hero spawn points, one enemy spawn point per "enemies" entry ({model_id, essential}), and on a
		/// victory stage the victory point; with "warp", the way to the next map ahead of the heroes.
		/// Its level graph (an FSMOwner run by its FSMOwnerHelper) is built from src's level-design
		/// tasks: with "tutorial_steps", the first battle tutorial's move (to a point ahead, its marker
		/// shown meanwhile) and attack (on the first enemy, spawned for it); an enemy with "door" waits
		/// behind a door, spawned once the others are dead (the first tutorial's skill is taught on
		/// it); one with "boss" appears when a hero comes near (the directional arrow leads there), with
		/// the boss movie, as the third battle tutorial waits for it.
		/// </summary>
		static void RegisterStages(List<string> missing)
		{
			foreach (System.Text.Json.Nodes.JsonNode node in GameServer.MasterData.Load().Table("Maps"))
			{
				var map = node.AsObject();
				string name = map["map_id"].ToString();
				var enemies = map["enemies"].AsArray().Select(enemy => enemy.AsObject()).ToList();
				Func<System.Text.Json.Nodes.JsonObject, string, bool> flag = (row, key) => row.ContainsKey(key) && (bool)row[key];
				var roots = Enumerable.Repeat("SpawnPoint_Player", 4).Concat(Enumerable.Repeat("SpawnPoint_Enemy", enemies.Count)).ToList();
				if (flag(map, "victory"))
					roots.Add("SpawnPoint_Victory");
				if (flag(map, "warp"))
					roots.Add("NextMapWarpPoint+UnityEngine.BoxCollider");
				if (enemies.Any(enemy => flag(enemy, "door")))
					roots.Add("WallElement");
				if (enemies.Any(enemy => flag(enemy, "boss")))
					roots.Add("InterestPoint");
				roots.Add("FSMOwnerHelper");
				SceneManager.RegisterScene(name, scene =>
				{
					GameObject[] objects = scene.GetRootGameObjects();
					Func<Type, Component> first = type => objects.Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
					SpawnPoint_Player[] heroes = objects.Select(o => o.GetComponent<SpawnPoint_Player>()).Where(c => c != null).ToArray();
					for (int i = 0; i < heroes.Length; i++)
					{
						heroes[i].Index = i;
						heroes[i].transform.position = new Vector3(i * 2f, 0f, 0f);
					}
					var door = (WallElement)first(typeof(WallElement));
					if (door != null)
						door.transform.position = new Vector3(0f, 0f, 15f);
					var warp = (NextMapWarpPoint)first(typeof(NextMapWarpPoint));
					if (warp != null)
					{
						warp.transform.position = new Vector3(5f, 0f, 6f);
						warp.GetComponent<BoxCollider>().isTrigger = true;
						warp.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 3f);
					}
					var level = (FSMOwnerHelper)first(typeof(FSMOwnerHelper));
					var tasks = level.Target.tasks;
					SpawnPoint_Enemy[] points = objects.Select(o => o.GetComponent<SpawnPoint_Enemy>()).Where(c => c != null).ToArray();
					for (int i = 0; i < points.Length; i++)
					{
						points[i].ModelId = (int)enemies[i]["model_id"];
						points[i].IsEssential = !enemies[i].ContainsKey("essential") || (bool)enemies[i]["essential"];
						points[i].SpawnOnInit = !flag(enemies[i], "door") && !flag(enemies[i], "boss");
						points[i].transform.position = new Vector3(i * 2f, 0f, flag(enemies[i], "door") ? 20f : flag(enemies[i], "boss") ? 12f : 10f);
					}
					if (door != null)
						tasks.Add(new LockDoor { Door = door.transform });
					if (flag(map, "tutorial_steps"))
					{
						var movePoint = new GameObject("MovePoint").transform;
						movePoint.SetParent(level.transform, false);
						movePoint.position = new Vector3(0f, 0f, 3f);
						movePoint.gameObject.SetActive(false);
						tasks.Add(new IsInBattleTutorialStep { Step = BattleTutorialManager.Actions.Move });
						tasks.Add(new SetGameObjectActive { GameObject = movePoint.gameObject, Active = true });
						tasks.Add(new IsPlayerInRange { TargetType = IsPlayerInRange.TriggerTargets.MyPlayer, Target = movePoint, Range = 1.5f });
						tasks.Add(new SetGameObjectActive { GameObject = movePoint.gameObject, Active = false });
						tasks.Add(new SetTutorialStepCleared { Step = BattleTutorialManager.Actions.Move });
						tasks.Add(new IsInBattleTutorialStep { Step = BattleTutorialManager.Actions.Attack });
						points[0].SpawnOnInit = false;
						tasks.Add(new ExecuteSpawn { SpawnPoint = points[0].transform });
						tasks.Add(new IsEnemyDead { Enemy = points[0].transform });
						tasks.Add(new SetTutorialStepCleared { Step = BattleTutorialManager.Actions.Attack });
					}
					if (door != null)
					{
						foreach (SpawnPoint_Enemy point in points.Where(p => p.SpawnOnInit))
							tasks.Add(new IsEnemyDead { Enemy = point.transform });
						tasks.Add(new UnlockDoor { Door = door.transform });
						for (int i = 0; i < points.Length; i++)
							if (flag(enemies[i], "door"))
								tasks.Add(new ExecuteSpawn { SpawnPoint = points[i].transform });
					}
					foreach (SpawnPoint_Enemy boss in points.Where((point, i) => flag(enemies[i], "boss")))
					{
						first(typeof(InterestPoint)).transform.position = boss.transform.position;
						var arrival = new CameraAnimation { Clip = new AnimationClip { name = "BossArrival", length = 2f }, CutIn = BattleCutInManager.BattleCutIns.Boss, CutInLaunchTime = 0.5f };
						tasks.Add(new IsPlayerInRange { TargetType = IsPlayerInRange.TriggerTargets.AnyPlayer, Target = boss.transform, Range = 6f });
						tasks.Add(new ExecuteSpawn { SpawnPoint = boss.transform });
						tasks.Add(new PlayGameMovie { Animation = arrival, Target = boss.transform });
						tasks.Add(new SetTutorialStepCleared { Step = BattleTutorialManager.Actions.BossSpawnFinished });
					}
				}, Resolve(name, roots, missing));
			}
		}
}
}
