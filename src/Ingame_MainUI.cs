/// <summary>
/// Drives the main scene's support picker, legal-page buttons, user header, name-change dialog and
/// three-part title editor, all of which read and write the shared WebModelData singleton. The
/// support picker fetches supports from the server only when none are cached, then stores the
/// tapped one as the quest's selected support before switching to deck selection. The header
/// recomputes stamina every frame from server time and adds recovered points to the user model
/// itself. The name dialog and title editor send their changes to the server and write the new
/// values into UserInfos only when the result reports no error. Lists are rebuilt from PoolSystem
/// pools: every pooled entry is deactivated, then entries are taken out, filled and activated one
/// by one.
/// </summary>
public class MainUI_SupportSelectionController : APIMonoBehaviour
{
	public UIMenu TargetMenu;
	
	public UIFriendListEntry SupportEntryPrefab;
	public UnityEngine.Transform EntryHolder;
	
	public UnityEngine.UI.ScrollRect ScrollRect;
	
	/// <summary>
	/// Pre-filled with five instances under EntryHolder in Awake; each refresh deactivates them all
	/// and takes one per cached support.
	/// </summary>
	private PoolSystem<UIFriendListEntry> SupportEntryPool = new PoolSystem<UIFriendListEntry>();
	
	/// <summary>
	/// Entries shown in the current refresh; cleared at the start of each rebuild.
	/// </summary>
	public System.Collections.Generic.List<UIFriendListEntry> Supports = new System.Collections.Generic.List<UIFriendListEntry>();

	private void Awake()
	{
		// Hooked once in Awake, so the list rebuilds every time TargetMenu activates and the quest
		// header clears as it starts to deactivate.
		TargetMenu.OnActivateAction += RefreshMenu;
		TargetMenu.OnPrepareDeactivateAction += OnPrepareDeactivateMenu;
		SupportEntryPool.GeneratePoolFromPrefab(SupportEntryPrefab, 5, EntryHolder);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}

	private void OnPrepareDeactivateMenu()
	{
		SimpleSingleton<MainSceneBGController>.GetInstance.ClearQuestHeader();
	}
	
	private void RefreshMenu()
	{
		// The header is set right away from the selected quest, before the list coroutine may
		// pause on a server call.
		SimpleSingleton<MainSceneBGController>.GetInstance.SetQuestHeader(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
		StartCoroutine(RefreshMenu_IE());
	}
	
	private System.Collections.IEnumerator RefreshMenu_IE()
	{
		SupportEntryPool.DeactivateAll();
		Supports.Clear();
		// Supports are fetched only when the cache is empty, so reopening the menu reuses the last
		// list until CurrentSupports is emptied again.
		if (MonoSingleton<WebModelData>.GetInstance.CurrentSupports.Count == 0)
		{
			DialogManager.OpenDialog_LoadingIcon();
			MonoSingleton<WebModelData>.GetInstance.CurrentSupports.Clear();
			// The loop below relies on OnApiSuccess having replaced CurrentSupports by the time
			// this yield resumes.
			yield return DoAPI("quest/support", null);
			DialogManager.CloseDialog_LoadingIcon();
		}
		for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.CurrentSupports.Count; i++)
		{
			// The entry is taken before the checks, so a null support or an unknown card still
			// uses up a pooled entry.
			UIFriendListEntry entry = SupportEntryPool.Get();
			Models.UserFriendModel support = MonoSingleton<WebModelData>.GetInstance.CurrentSupports[i];
			if (support == null || support.main == null)
			{
				continue;
			}
			Models.MasterData_Card card = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(support.main.card_id);
			// A support whose main card id is missing from master data is logged and left out of
			// Supports.
			if (card == null)
			{
				UnityEngine.Debug.LogError("Invalid card id for user : " + support.user.view_id);
			}
			else
			{
				entry.Initialize(support);
				entry.OnTapEntry += OnTap_SupportEntry;
				entry.gameObject.SetActive(true);
				Supports.Add(entry);
			}
		}
	}
	
	/// <summary>
	/// Clears the previous choice, then adds at most one player built from the tapped entry; a null
	/// entry or model still moves on to deck selection with no support selected.
	/// </summary>
	public void OnTap_SupportEntry(UIEntry<Models.UserFriendModel> entry)
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
		if (entry != null && entry.Model != null)
		{
			Models.PlayerInfoModel player = Models.PlayerInfoModel.GenerateFromFriendModel(entry.Model);
			MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Add(player);
		}
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.DeckSelection);
	}
	
	/// <summary>
	/// Builds one UserFriendModel per Hashtable in data["list"], e.g. three items give three
	/// supports. A missing key or a value that is not an ArrayList stores an empty list, so the
	/// next menu open fetches again; an item that is not a Hashtable makes the cast throw.
	/// </summary>
	protected override void OnApiSuccess(System.Collections.Hashtable data)
	{
		base.OnApiSuccess(data);
		System.Collections.Generic.List<Models.UserFriendModel> supports = new System.Collections.Generic.List<Models.UserFriendModel>();
		if (data.ContainsKey("list"))
		{
			System.Collections.ArrayList list = data["list"] as System.Collections.ArrayList;
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					System.Collections.Hashtable item = (System.Collections.Hashtable)list[i];
					Models.UserFriendModel support = new Models.UserFriendModel();
					support.LoadData(item);
					supports.Add(support);
				}
			}
		}
		MonoSingleton<WebModelData>.GetInstance.CurrentSupports = supports;
	}
}

/// <summary>
/// Opens the terms and credit pages in an in-game web view dialog with localized titles, and the
/// privacy policy through Application.OpenURL.
/// </summary>
public class MainUI_TermsController : UnityEngine.MonoBehaviour
{
	public void OnTap_TermsOfService()
	{
		DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_TERMS_OF_SERVICE, Localization.Get("WebView_Title_TermOfService"), false);
	}
	
	public void OnTap_Credit()
	{
		DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_COPYRIGHT, Localization.Get("WebView_Title_CoppyRight"), false);
	}
	
	public void OnTap_PrivacyPolicy()
	{
		UnityEngine.Application.OpenURL(GameConfig.URLs.URL_PRIVACY_POLICY);
	}
}

/// <summary>
/// Shows the user's stamina, coin, orb, name, level and experience in the header, and in Update
/// advances stamina recovery against server time, writing recovered points back into UserInfos.
/// </summary>
public class MainUI_UserInfoController : UnityEngine.MonoBehaviour
{
	public UIGauge UserStaminaGauge;
	public UIGauge UserExpGauge;
	public UnityEngine.UI.Text userStamina;
	public UnityEngine.UI.Text staminaTimer;
	public UnityEngine.UI.Text userCoin;
	public UnityEngine.UI.Text userOrb;
	public UnityEngine.UI.Text userName;
	public UnityEngine.UI.Text userLevel;
	public UnityEngine.UI.Text userExp;
	public TweenPosition tweenPosition;
	public UnityEngine.UI.Button UserInfoButton;
	/// <summary>
	/// Seconds elapsed since the last recovery point, set by Update from GetStaminaTimer.
	/// </summary>
	private long CurrStaminaTimer;
	/// <summary>
	/// Seconds per recovery step; replaced in Awake by the configured value, with 60 as the
	/// fallback.
	/// </summary>
	private long StaminaTimer = 60L;
	/// <summary>
	/// Points added per recovery step; replaced in Awake from config, with 1 as the fallback.
	/// </summary>
	private int StaminaRecovery = 1;
	/// <summary>
	/// Last minutes and seconds written to staminaTimer; -1 makes the first call always write the
	/// text.
	/// </summary>
	private int lastStaminaTimer_m = -1;
	private int lastStaminaTimer_s = -1;
	private const string UserStaminaKey = "Header_Stamina";
	private const string UserCoinKey = "Header_Coin";
	private const string UserOrbKey = "Header_UserOrb";
	private const string UserNameKey = "Header_Name";
	private const string UserLevelKey = "Header_Level";
	private const string UserExpKey = "Header_Experience";

	private void Start()
	{
		RefreshInfos();
	}

	public void SetUserInfoButtonInteractable(bool interactable)
	{
		UserInfoButton.interactable = interactable;
	}

	public void OnTap_UserButton()
	{
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.UserStatus);
	}
	
	public void RefreshInfos()
	{
		RefreshStaminaDisplay();
		RefreshCoin();
		RefreshOrb();
		RefreshName();
		RefreshLevel();
		RefreshExperience();
	}
	
	public void RefreshStamina()
	{
		float ratio = 0f;
		// A max_stamina of zero or less leaves the ratio at 0 instead of dividing by zero.
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.max_stamina > 0)
		{
			ratio = (float)MonoSingleton<WebModelData>.GetInstance.UserInfos.stamina / MonoSingleton<WebModelData>.GetInstance.UserInfos.max_stamina;
		}
		UserStaminaGauge.SetValue(ratio);
		// Stamina above the maximum, e.g. 120 of 100 for a ratio of 1.2, is shown in yellow.
		userStamina.color = ratio > 1f ? UnityEngine.Color.yellow : UnityEngine.Color.white;
		userStamina.text = string.Format(Localization.Get(UserStaminaKey), MonoSingleton<WebModelData>.GetInstance.UserInfos.stamina, MonoSingleton<WebModelData>.GetInstance.UserInfos.max_stamina);
	}
	
	public void RefreshCoin()
	{
		int coin = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.InGameCurrency);
		userCoin.text = string.Format(Localization.Get(UserCoinKey), coin);
	}
	
	public void RefreshOrb()
	{
		// Orbs are the total of purchase items, not a single item count like coins.
		int orb = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalPurchaseItemCount();
		userOrb.text = string.Format(Localization.Get(UserOrbKey), orb);
	}
	
	public void RefreshName()
	{
		userName.text = string.Format(Localization.Get(UserNameKey), MonoSingleton<WebModelData>.GetInstance.UserInfos.nickname);
	}
	
	public void RefreshLevel()
	{
		userLevel.text = string.Format(Localization.Get(UserLevelKey), MonoSingleton<WebModelData>.GetInstance.UserInfos.level);
	}
	
	public void RefreshExperience()
	{
		float expRatio = MonoSingleton<WebModelData>.GetInstance.UserInfos.ExpRatio;
		UserExpGauge.SetValue(expRatio);
		userExp.text = string.Format(Localization.Get(UserExpKey), MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel);
	}
	
	/// <summary>
	/// Updates whichever header exists in the scene, for callers with no reference to it; does
	/// nothing when none is found.
	/// </summary>
	public static void Refresh()
	{
		MainUI_UserInfoController controller = UnityEngine.Object.FindObjectOfType<MainUI_UserInfoController>();
		if (controller != null)
		{
			controller.RefreshInfos();
		}
	}

	/// <summary>
	/// Reads the recovery settings before the first stamina display; Start later refreshes the
	/// whole header again.
	/// </summary>
	private void Awake()
	{
		StaminaTimer = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(Models.MasterData_Configs.ConfigKeys.StaminaRecoverySecond, 60);
		StaminaRecovery = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(Models.MasterData_Configs.ConfigKeys.StaminaRecoveryPoint, 1);
		RefreshStaminaDisplay();
	}
	
	public void RefreshStaminaDisplay()
	{
		RefreshStamina();
		RefreshStaminaTimer();
	}
	
	public void RefreshStaminaTimer()
	{
		long remaining;
		if (!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsStaminaFull())
		{
			staminaTimer.gameObject.SetActive(true);
			// Example: a 300-second step with 75 seconds elapsed leaves 225, shown as 3:45.
			remaining = StaminaTimer - CurrStaminaTimer;
		}
		else
		{
			staminaTimer.gameObject.SetActive(false);
			remaining = 0L;
		}
		// Integer division already floors; a negative remaining such as -5 gives 0 minutes and -5
		// seconds, which the Max calls below show as 0:00.
		int minutes = UnityEngine.Mathf.FloorToInt(remaining / 60L);
		int seconds = UnityEngine.Mathf.FloorToInt(remaining % 60L);
		// The text is rebuilt only when the shown minute or second changes, not on every frame.
		if (minutes != lastStaminaTimer_m || seconds != lastStaminaTimer_s)
		{
			lastStaminaTimer_m = minutes;
			lastStaminaTimer_s = seconds;
			staminaTimer.text = string.Format("{0}:{1:00}", UnityEngine.Mathf.Max(0, minutes), UnityEngine.Mathf.Max(0, seconds));
		}
	}
	
	/// <summary>
	/// Seconds from the recovery reference time to now: the locally advanced localStamina_ts once
	/// it is set above zero, else the server's stamina_ts.
	/// </summary>
	private long GetStaminaTimer()
	{
		long elapsed = 0L;
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.localStamina_ts > 0L)
		{
			elapsed = ApiManager.GetCurrentServerTimeStamp() - MonoSingleton<WebModelData>.GetInstance.UserInfos.localStamina_ts;
		}
		else
		{
			elapsed = ApiManager.GetCurrentServerTimeStamp() - MonoSingleton<WebModelData>.GetInstance.UserInfos.stamina_ts;
		}
		return elapsed;
	}
	
	private void Update()
	{
		if (!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsStaminaFull())
		{
			CurrStaminaTimer = GetStaminaTimer();
			// Catches up several steps in one frame. Example with a 60-second step and 150 seconds
			// elapsed: the reference moves to stamina_ts+60 and 1 point is added (90 left), then
			// another 60 and another point (30 left), and the timer shows 0:30. The loop stops
			// early once stamina is full.
			while (CurrStaminaTimer >= StaminaTimer && !MonoSingleton<WebModelData>.GetInstance.UserInfos.IsStaminaFull())
			{
				if (MonoSingleton<WebModelData>.GetInstance.UserInfos.localStamina_ts > 0L)
				{
					// The reference advances by whole steps, so leftover seconds carry into the
					// next step rather than being lost.
					MonoSingleton<WebModelData>.GetInstance.UserInfos.localStamina_ts += StaminaTimer;
				}
				else
				{
					MonoSingleton<WebModelData>.GetInstance.UserInfos.localStamina_ts = MonoSingleton<WebModelData>.GetInstance.UserInfos.stamina_ts + StaminaTimer;
				}
				MonoSingleton<WebModelData>.GetInstance.UserInfos.AddStamina(StaminaRecovery);
				CurrStaminaTimer = GetStaminaTimer();
			}
			RefreshStaminaDisplay();
		}
		else
		{
			// Stamina is full, so only the timer's visibility and text are updated.
			RefreshStaminaTimer();
		}
	}
	
	/// <summary>
	/// Slides the header with its position tween: forward when isSetting is true, reverse
	/// otherwise.
	/// </summary>
	public void FrameSetting(bool isSetting)
	{
		if (isSetting)
		{
			tweenPosition.PlayForward();
		}
		else
		{
			tweenPosition.PlayReverse();
		}
	}
}

/// <summary>
/// Collects a new nickname, removes surrogate characters, sends it to the server and, on success,
/// updates the local nickname and header before closing its menu.
/// </summary>
public class MainUI_UserNameChangeController : AUIMenuEventListener
{
	/// <summary>
	/// Static so OpenNameChangeWindow can set it before any instance is active; OnMenuActivate
	/// reads it to show or hide the cancel button.
	/// </summary>
	private static bool AllowCancel = true;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.InputField inputField;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CancelButton;
	public APIGenericController APIController;
	/// <summary>
	/// Static success callback set by OpenNameChangeWindow; called at most once per success and
	/// cleared on success or when the component is disabled.
	/// </summary>
	private static System.Action OnSuccess;
	/// <summary>
	/// Holds the filtered name that was sent; OnAPIResult writes this value, not the current input
	/// text, into UserInfos.
	/// </summary>
	private string newName = string.Empty;
	
	public string LastInputText
	{
		get; private set;
	}

	public static UnityEngine.Coroutine OpenNameChangeWindow(System.Action onSuccess, bool allowCancel)
	{
		// Both statics are set before OpenMenu so they are in place when the menu activates.
		OnSuccess = onSuccess;
		AllowCancel = allowCancel;
		return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.UserNameChange);
	}
	
	private void OnEnable()
	{
		APIController.OnReceivedApiResult += OnAPIResult;
	}
	
	private void OnDisable()
	{
		APIController.OnReceivedApiResult -= OnAPIResult;
		// Clearing here stops a callback from one opening firing after a later, unrelated name
		// change.
		OnSuccess = null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		// Character limit comes from config, 10 when unset.
		inputField.characterLimit = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(Models.MasterData_Configs.ConfigKeys.NicknameCharacterLimit, 10);
		GameObjectExtension.SetActiveSafe(CancelButton, AllowCancel);
	}
	
	private void DoNameChange()
	{
		// Input made only of surrogate characters, such as emoji, filters to empty and shows the
		// empty-name error instead of calling the server.
		newName = FilterSurrogates(inputField.text);
		if (!string.IsNullOrEmpty(newName))
		{
			StartCoroutine(DoNameChange_IE());
		}
		else
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_USERNAME_EMPTY"), null);
		}
	}

	private System.Collections.IEnumerator DoNameChange_IE()
	{
		System.Collections.Hashtable data = new System.Collections.Hashtable();
		data.Add("name", newName);
		// The result arrives through OnAPIResult, subscribed in OnEnable, not through this
		// coroutine.
		yield return APIController.LaunchRequest("user/name", data);
	}
	
	private void OnAPIResult(ApiConstants.RequestErrors errorCode, System.Collections.Hashtable data)
	{
		if (errorCode == ApiConstants.RequestErrors.None)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.nickname = newName;
			MainUI_UserInfoController.Refresh();
			if (OnSuccess != null)
			{
				OnSuccess();
			}
			OnSuccess = null;
			MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
		}
		else
		{
			// On any error only the input is cleared; the nickname and the callback are left as
			// they were.
			inputField.text = string.Empty;
		}
	}
	
	public void OnValueChanged(string newString)
	{
		inputField.text = FilterSurrogates(newString);
	}
	
	/// <summary>
	/// The regex removes every UTF-16 surrogate code unit (category Cs); the loop then copies only
	/// non-surrogate chars, skipping both halves of any valid pair. Characters outside the Basic
	/// Multilingual Plane are therefore dropped, e.g. "A😀B" becomes "AB".
	/// </summary>
	private string FilterSurrogates(string newString)
	{
		string filtered = System.Text.RegularExpressions.Regex.Replace(newString, "\\p{Cs}", string.Empty);
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int i = 0; i < filtered.Length; i++)
		{
			char character = filtered[i];
			if (char.IsSurrogate(character))
			{
				if (i + 1 < filtered.Length && char.IsHighSurrogate(character) && char.IsLowSurrogate(filtered[i + 1]))
				{
					i++;
				}
			}
			else
			{
				builder.Append(character);
			}
		}
		return builder.ToString();
	}

	public void OnTAP_OK()
	{
		DoNameChange();
	}
	
	public void OnTap_CANCEL()
	{
		MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
	}
}

/// <summary>
/// Lets the user build a title from a first achievement, a conjunction and a last achievement, each
/// picked from a pooled list shown in a sliding sub frame, and sends the three ids to the server
/// when OK is tapped.
/// </summary>
public class MainUI_ChangeUserTitleWindow : APIMonoBehaviour
{
	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform frame_bg;
	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform content;
	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform frame;
	[UnityEngine.SerializeField]
	private UnityEngine.RectTransform sub_frame;
	[UnityEngine.SerializeField]
	private TweenPosition tween_pos;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text firstAchievement;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text conjunction;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text lastAchievement;
	[UnityEngine.SerializeField]
	private UIChangeUserTitleEntry entryPrefab;
	[UnityEngine.SerializeField]
	private UnityEngine.Transform entryHolder;
	/// <summary>
	/// The slot whose list is shown; None after Initialize so the first RefreshEntries always
	/// builds, and set to FirstAchievement when the open animation ends.
	/// </summary>
	private MainUI_ChangeUserTitleWindow.SelectionType currentSelectionType;
	/// <summary>
	/// Label that receives the text of the next tapped entry.
	/// </summary>
	private UnityEngine.UI.Text currentText;
	private System.Action onSuccess;
	/// <summary>
	/// True while the title view is shown, false while a list is shown; MoveWindow uses it to skip
	/// repeated tweens.
	/// </summary>
	private bool m_IsTitleSelect;
	private float m_FrameSpaceWidth;
	private System.Collections.Generic.List<UIChangeUserTitleEntry> entries = new System.Collections.Generic.List<UIChangeUserTitleEntry>();
	private PoolSystem<UIChangeUserTitleEntry> entryPool = new PoolSystem<UIChangeUserTitleEntry>();
	/// <summary>
	/// Ids of the three parts; -1 before Initialize, and 0 means an empty part.
	/// </summary>
	private int firstAchievementID = -1;
	private int conjunctionID = -1;
	private int lastAchievementID = -1;

	public void Reset()
	{
		// The string overloads stop only coroutines started by name, which is how Open and Close
		// start them.
		StopCoroutine("OpenWindow_IE");
		StopCoroutine("CloseWindow_IE");
		// Zero scale hides the frame until OpenWindow_IE grows it.
		frame_bg.localScale = UnityEngine.Vector3.zero;
	}
	
	private void Initialize()
	{
		// Title indices 0, 1 and 2 hold the first achievement, conjunction and last achievement
		// ids; id 0 shows an empty label without a master-data lookup.
		firstAchievementID = MonoSingleton<WebModelData>.GetInstance.UserInfos.title[0];
		conjunctionID = MonoSingleton<WebModelData>.GetInstance.UserInfos.title[1];
		lastAchievementID = MonoSingleton<WebModelData>.GetInstance.UserInfos.title[2];
		string empty = string.Empty;
		firstAchievement.text = firstAchievementID == 0 ? empty : MonoSingleton<WebModelData>.GetInstance.MasterData.Achievements.GetAchievementFromID(firstAchievementID).achievement;
		conjunction.text = conjunctionID == 0 ? empty : MonoSingleton<WebModelData>.GetInstance.MasterData.Achievement_Conjunctions.GetConjunctionFromID(conjunctionID).conjunction;
		lastAchievement.text = lastAchievementID == 0 ? empty : MonoSingleton<WebModelData>.GetInstance.MasterData.Achievements.GetAchievementFromID(lastAchievementID).achievement;
		currentSelectionType = MainUI_ChangeUserTitleWindow.SelectionType.None;
		currentText = firstAchievement;
		content.localPosition = UnityEngine.Vector3.zero;
		UnityEngine.Vector3 framePosition = frame.localPosition;
		// Example: on a screen 1080 pixels wide, sub_frame sits 1480 to the right of the frame,
		// and the tween runs between -1480 and 0, the opposite of that offset.
		m_FrameSpaceWidth = UnityEngine.Screen.width + 400f;
		framePosition.x = m_FrameSpaceWidth;
		sub_frame.localPosition = framePosition;
		tween_pos.from = new UnityEngine.Vector3(-m_FrameSpaceWidth, 0f, 0f);
		tween_pos.to = UnityEngine.Vector3.zero;
		m_IsTitleSelect = true;
	}
	
	/// <summary>
	/// Marks as current the entry whose id matches the chosen id of the given part; id 0 marks the
	/// blank entry, and None marks nothing.
	/// </summary>
	private void RefresCurrentEntries(MainUI_ChangeUserTitleWindow.SelectionType selectionType)
	{
		if (selectionType == MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement)
		{
			foreach (UIChangeUserTitleEntry entry in entries)
			{
				entry.SetCurrent(entry.Model.id == firstAchievementID);
			}
		}
		else if (selectionType == MainUI_ChangeUserTitleWindow.SelectionType.Conjunction)
		{
			foreach (UIChangeUserTitleEntry entry in entries)
			{
				entry.SetCurrent(entry.Model.id == conjunctionID);
			}
		}
		else if (selectionType == MainUI_ChangeUserTitleWindow.SelectionType.LastAchievement)
		{
			foreach (UIChangeUserTitleEntry entry in entries)
			{
				entry.SetCurrent(entry.Model.id == lastAchievementID);
			}
		}
	}
	
	private void RefreshEntries(MainUI_ChangeUserTitleWindow.SelectionType selectionType)
	{
		// Returns when the requested part is already shown, keeping the built list.
		if (currentSelectionType == selectionType)
		{
			return;
		}
		// The pool is sized for the longer of the two sources plus one for the blank entry; e.g. 4
		// achievements and 6 conjunctions give 7.
		GenerateEntries();
		entries.Clear();
		entryPool.DeactivateAll();
		if (selectionType == MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement)
		{
			// Index -1 adds a blank entry with id 0 first, so 4 owned achievements give 5 entries.
			for (int i = -1; i < MonoSingleton<WebModelData>.GetInstance.UserInfos.achievement.Count; i++)
			{
				Models.AchievementModel model = new Models.AchievementModel();
				if (i == -1)
				{
					model.Reset(0, Models.AchievementModel.AchievementType.Achievement);
				}
				else
				{
					int achievementId = MonoSingleton<WebModelData>.GetInstance.UserInfos.achievement[i];
					model.Reset(achievementId, Models.AchievementModel.AchievementType.Achievement);
				}
				UIChangeUserTitleEntry entry = entryPool.Get();
				entry.Initialize(model);
				entry.OnTapEntry += OnTap_Entry;
				entries.Add(entry);
				entry.gameObject.SetActive(true);
			}
		}
		else if (selectionType == MainUI_ChangeUserTitleWindow.SelectionType.Conjunction)
		{
			// Conjunctions come from master data, so every conjunction is listed, not only ones
			// the user owns.
			for (int i = -1; i < MonoSingleton<WebModelData>.GetInstance.MasterData.Achievement_Conjunctions.achievement_conjunctions.Count; i++)
			{
				Models.AchievementModel model = new Models.AchievementModel();
				if (i == -1)
				{
					model.Reset(0, Models.AchievementModel.AchievementType.Conjunction);
				}
				else
				{
					int conjunctionId = MonoSingleton<WebModelData>.GetInstance.MasterData.Achievement_Conjunctions.achievement_conjunctions[i].conjunction_id;
					model.Reset(conjunctionId, Models.AchievementModel.AchievementType.Conjunction);
				}
				UIChangeUserTitleEntry entry = entryPool.Get();
				entry.Initialize(model);
				entry.OnTapEntry += OnTap_Entry;
				entries.Add(entry);
				entry.gameObject.SetActive(true);
			}
		}
		else if (selectionType == MainUI_ChangeUserTitleWindow.SelectionType.LastAchievement)
		{
			for (int i = -1; i < MonoSingleton<WebModelData>.GetInstance.UserInfos.achievement.Count; i++)
			{
				Models.AchievementModel model = new Models.AchievementModel();
				if (i == -1)
				{
					model.Reset(0, Models.AchievementModel.AchievementType.Achievement);
				}
				else
				{
					int achievementId = MonoSingleton<WebModelData>.GetInstance.UserInfos.achievement[i];
					model.Reset(achievementId, Models.AchievementModel.AchievementType.Achievement);
				}
				UIChangeUserTitleEntry entry = entryPool.Get();
				entry.Initialize(model);
				entry.OnTapEntry += OnTap_Entry;
				entries.Add(entry);
				entry.gameObject.SetActive(true);
			}
		}
		RefresCurrentEntries(selectionType);
	}
	
	private void GenerateEntries()
	{
		int conjunctionCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Achievement_Conjunctions.achievement_conjunctions.Count;
		int achievementCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.achievement.Count;
		int maxCount = conjunctionCount >= achievementCount ? conjunctionCount : achievementCount;
		entryPool.GeneratePoolFromPrefab(entryPrefab, maxCount + 1, entryHolder);
	}
	
	/// <summary>
	/// Reset must run before Initialize so running animations stop and the frame starts at zero
	/// scale; the first list is built before the open animation starts.
	/// </summary>
	public void Open(System.Action onSuccess)
	{
		this.onSuccess = onSuccess;
		Reset();
		Initialize();
		gameObject.SetActive(true);
		RefreshEntries(MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement);
		StartCoroutine("OpenWindow_IE");
	}

	private System.Collections.IEnumerator OpenWindow_IE()
	{
		float resultScale = 1f;
		float directionTime = 0.2f;
		float localTime = 0f;
		while (localTime < directionTime)
		{
			// The clamp makes the last frame reach exactly full scale; at 60 frames per second the
			// 0.2 seconds take about 12 frames.
			localTime = UnityEngine.Mathf.Clamp(localTime + UnityEngine.Time.deltaTime, 0f, directionTime);
			float scale = resultScale * (localTime / directionTime);
			frame_bg.localScale = new UnityEngine.Vector3(scale, scale, 1f);
			yield return null;
		}
		currentSelectionType = MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement;
	}
	
	private void Close()
	{
		StartCoroutine("CloseWindow_IE");
	}

	private System.Collections.IEnumerator CloseWindow_IE()
	{
		float directionTime = 0.2f;
		float localTime = 0f;
		while (localTime < directionTime)
		{
			localTime = UnityEngine.Mathf.Clamp(localTime + UnityEngine.Time.deltaTime, 0f, directionTime);
			// Mirrors the open animation from scale 1 to 0, then hides the window.
			float scale = 1f - localTime / directionTime;
			frame_bg.localScale = new UnityEngine.Vector3(scale, scale, 1f);
			yield return null;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the tapped id in the part being edited, copies the entry's text to that part's label,
	/// remarks the current entry and slides back to the title view.
	/// </summary>
	private void OnTap_Entry(UIEntry<Models.AchievementModel> entry)
	{
		if (currentSelectionType == MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement)
		{
			firstAchievementID = entry.Model.id;
		}
		if (currentSelectionType == MainUI_ChangeUserTitleWindow.SelectionType.Conjunction)
		{
			conjunctionID = entry.Model.id;
		}
		if (currentSelectionType == MainUI_ChangeUserTitleWindow.SelectionType.LastAchievement)
		{
			lastAchievementID = entry.Model.id;
		}
		currentText.text = entry.Model.achievement;
		RefresCurrentEntries(currentSelectionType);
		MoveWindow(true);
	}
	
	public void OnTap_FirstAchievement()
	{
		// RefreshEntries runs before currentSelectionType changes because it compares the
		// requested part with the one already shown.
		RefreshEntries(MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement);
		currentSelectionType = MainUI_ChangeUserTitleWindow.SelectionType.FirstAchievement;
		currentText = firstAchievement;
		MoveWindow(false);
	}
	
	public void OnTap_Conjunction()
	{
		RefreshEntries(MainUI_ChangeUserTitleWindow.SelectionType.Conjunction);
		currentSelectionType = MainUI_ChangeUserTitleWindow.SelectionType.Conjunction;
		currentText = conjunction;
		MoveWindow(false);
	}
	
	public void OnTap_LastAchievement()
	{
		RefreshEntries(MainUI_ChangeUserTitleWindow.SelectionType.LastAchievement);
		currentSelectionType = MainUI_ChangeUserTitleWindow.SelectionType.LastAchievement;
		currentText = lastAchievement;
		MoveWindow(false);
	}
	
	public void OnTap_OK()
	{
		System.Collections.Hashtable parameters = new System.Collections.Hashtable();
		parameters.Add("first_id", firstAchievementID);
		parameters.Add("conjunction_id", conjunctionID);
		parameters.Add("last_id", lastAchievementID);
		// The title is saved locally only after OnApiResult reports success.
		DoAPI("achieve/change", parameters);
	}
	
	public void OnTap_CodeName_Cancel()
	{
		RefresCurrentEntries(currentSelectionType);
		MoveWindow(true);
	}

	protected override void OnApiResult(ApiConstants.RequestErrors requestError, System.Collections.Hashtable data)
	{
		// On an error the window stays open with the chosen ids kept.
		base.OnApiResult(requestError, data);
		if (requestError == ApiConstants.RequestErrors.None)
		{
			UpdateUserParameter();
			if (onSuccess != null)
			{
				onSuccess();
			}
			Close();
		}
	}
	
	private void UpdateUserParameter()
	{
		MonoSingleton<WebModelData>.GetInstance.UserInfos.UpdateTitle(firstAchievementID, conjunctionID, lastAchievementID);
	}
	
	public void OnTap_NG()
	{
		Close();
	}
	
	private void MoveWindow(bool forward)
	{
		// A request for the state already shown does nothing; true plays the tween forward to the
		// title view, false plays it back to show a list.
		if (m_IsTitleSelect == forward)
		{
			return;
		}
		m_IsTitleSelect = forward;
		tween_pos.Play(forward);
	}

	/// <summary>
	/// None marks that no list has been built since Initialize.
	/// </summary>
	private enum SelectionType
	{
		None,
		FirstAchievement,
		Conjunction,
		LastAchievement
	}
}
