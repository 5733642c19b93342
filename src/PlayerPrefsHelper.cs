/*
 * Wraps ObscuredPrefs with typed getters that return the caller's default when a key is absent,
 * and builds game settings on top of them. Fixed keys hold the view ID, tutorial step, volumes,
 * cut-in display, battle input mode, migration flag, birthday, news value and a monthly expenses
 * total. Format keys append an ID to track per-card, per-gadget, per-challenge, per-shop and
 * per-Adv flags or counts. Because every read checks HasKey first, defaults apply only to keys
 * that were never written or were removed.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class PlayerPrefsHelper 
{
	#region Preference Keys

	const string KEY_USER_VIEW_ID = "key_user_viewid";

	const string KEY_TUTORIAL_STEP = "key_tutorial_step";
	const string KEY_CUTIN_DISPLAY = "key_cutin_display";
	const string KEY_SETTINGS_VOLUME_BGM = "key_settings_volume_bgm";
	const string KEY_SETTINGS_VOLUME_SE = "key_settings_volume_se";
	const string KEY_SETTINGS_VOLUME_VOICE = "key_settings_volume_voice";
	const string KEY_BATTLE_INPUT_MODE = "key_battle_input_mode";

	const string KEY_POSTMIGRATION_KEY = "key_postmigration";

	const string KEY_BIRTHDAY = "key_birthday";

	// XXXX = ID master
	const string KEY_CARD_FAVORITE = "key_favorite_card_{0}";
	/// <summary>
	/// Like the card favorite key above, each of these takes an ID through string.Format. The
	/// prefixes all differ, so entries of different kinds never share a key.
	/// </summary>
	const string KEY_GADGET_FAVORITE = "key_favorite_gadget_{0}";
	const string KEY_CARD_HISTORY = "key_card_history_{0}";
	const string KEY_CARD_NEW = "key_card_new_{0}";
	const string KEY_GADGET_HISTORY = "key_gadget_history_{0}";
	const string KEY_GADGET_NEW = "key_gadget_new_{0}";
	const string KEY_CHALLENGE_COMPLETED = "key_clg_cmpl_{0}";
	const string KEY_LIMIT_EXCHANGE = "key_limit_exchange_shop_{0}";
	

	// XXXX status
	const string KEY_ADV_READ = "adv_read_status_{0}";

	const string KEY_LAST_OPEN_NEWS = "key_last_open_news_date";
	#endregion
	
	#region Generic Methods

	public static void SetIntValue(string key, int value)
	{
		ObscuredPrefs.SetInt(key, value);
	}
	
	public static int GetIntValue(string key, int defaultValue)
	{
		int result = defaultValue;
		
		if(ObscuredPrefs.HasKey(key))
		{
			result = ObscuredPrefs.GetInt(key);
		}
		
		return result;
	}

	public static void SetLongValue(string key, long value)
	{
		ObscuredPrefs.SetLong(key, value);
	}
	
	public static long GetlongValue(string key, long defaultValue)
	{
		long result = defaultValue;
		
		if(ObscuredPrefs.HasKey(key))
		{
			result = ObscuredPrefs.GetLong(key);
		}
		
		return result;
	}
	
	public static void SetStringValue(string key, string value)
	{
		ObscuredPrefs.SetString(key, value);
	}

	public static string GetStringValue(string key, string defaultValue)
	{
		string result = defaultValue;

		// A stored empty string is returned as it is, not replaced by the default.
		if(ObscuredPrefs.HasKey(key))
		{
			result = ObscuredPrefs.GetString(key);
		}

		return result;
	}

	public static void SetFloatValue(string key, float value)
	{
		ObscuredPrefs.SetFloat(key, value);
	}

	public static float GetFloatValue(string key, float defaultValue)
	{
		float result = defaultValue;

		if(ObscuredPrefs.HasKey(key))
		{
			result = ObscuredPrefs.GetFloat(key);
		}

		return result;
	}

	public static void RemoveKey(string key)
	{
		ObscuredPrefs.DeleteKey(key);
	}

	public static void SetBoolValue(string key, bool value)
	{
		ObscuredPrefs.SetBool(key, value);
	}

	public static bool GetBoolValue(string key, bool defaultValue)
	{
		bool result = defaultValue;

		if(ObscuredPrefs.HasKey(key))
		{
			result = ObscuredPrefs.GetBool(key);
		}

		return result;
	}

	/// <summary>
	/// Calls ObscuredPrefs.DeleteAll; afterwards every getter here returns its default.
	/// </summary>
	public static void ClearAll()
	{
		ObscuredPrefs.DeleteAll();
	}

	#endregion

	#region Project-Specific Methods

	public static void SetViewID(string viewID)
	{
		SetStringValue(KEY_USER_VIEW_ID, viewID);
	}

	/// <summary>
	/// Returns an empty string when no view ID has been stored.
	/// </summary>
	public static string GetUserViewID()
	{
		return GetStringValue(KEY_USER_VIEW_ID, string.Empty);
	}

	#region Tutorial Step

	/// <summary>
	/// Returns step 0 until a step is saved.
	/// </summary>
	public static int GetTutorialStep()
	{
		return GetIntValue(KEY_TUTORIAL_STEP, 0);
	}

	public static void SetTutorialStep(int tutorialStep)
	{
		SetIntValue(KEY_TUTORIAL_STEP, tutorialStep);
	}

	#endregion

		
	#region Sound Settings

	/// <summary>
	/// Each volume defaults to 1 when never saved, and setters store values as given.
	/// </summary>
	public static float GetBGMVolume()
	{
		float volume = GetFloatValue(KEY_SETTINGS_VOLUME_BGM, 1f);
		return volume;
	}
	
	public static void SetBGMVolume(float value)
	{
		SetFloatValue(KEY_SETTINGS_VOLUME_BGM, value);
	}
	
	public static float GetSEVolume()
	{
		float volume = GetFloatValue(KEY_SETTINGS_VOLUME_SE, 1f);
		return volume;
	}
	
	public static void SetSEVolume(float value)
	{
		SetFloatValue(KEY_SETTINGS_VOLUME_SE, value);
	}
	
	public static float GetVoiceVolume()
	{
		float volume = GetFloatValue(KEY_SETTINGS_VOLUME_VOICE, 1f);
		return volume;
	}
	
	public static void SetVoiceVolume(float value)
	{
		SetFloatValue(KEY_SETTINGS_VOLUME_VOICE, value);
	}

	public static void SetCutInDisplay(bool value)
	{
		SetBoolValue(KEY_CUTIN_DISPLAY, value);
	}

	/// <summary>
	/// Defaults to true, so cut-ins show until they are turned off.
	/// </summary>
	public static bool GetCutInDisplay()
	{
		bool value = GetBoolValue(KEY_CUTIN_DISPLAY, true);
		return value;
	}

	#endregion

	#region Favorites

	/// <summary>
	/// A favorite is stored only when true: unfavoriting deletes the key, and the getter's false
	/// default covers that case. The key uses the UserCard id, so id 42 gives
	/// "key_favorite_card_42".
	/// </summary>
	public static void SetCardFavorite(Models.UserCard card, bool favorite)
	{
		string cardKey = string.Format(KEY_CARD_FAVORITE, card.id);
		
		if(favorite)
		{
			SetBoolValue(cardKey, true);
		}
		else
		{
			RemoveKey(cardKey);
		}
	}

	public static bool IsCardFavorite(Models.UserCard card)
	{
		bool isFavorite = false;

		if(card != null)
		{
			string cardKey = string.Format(KEY_CARD_FAVORITE, card.id);
			isFavorite = GetBoolValue(cardKey, false);
		}

		return isFavorite;
	}

	/// <summary>
	/// Uses the same set-or-delete scheme as cards, with the gadget prefix and the UserGadget id.
	/// </summary>
	public static void SetGadgetFavorite(Models.UserGadget card, bool favorite)
	{
		string cardKey = string.Format(KEY_GADGET_FAVORITE, card.id);
		
		if(favorite)
		{
			SetBoolValue(cardKey, true);
		}
		else
		{
			RemoveKey(cardKey);
		}
	}

	public static bool IsGadgetFavorite(Models.UserGadget card)
	{
		bool isFavorite = false;

		if(card != null)
		{
			string cardKey = string.Format(KEY_GADGET_FAVORITE, card.id);
			isFavorite = GetBoolValue(cardKey, false);
		}

		return isFavorite;
	}
	
	#endregion
	

	#region Challenge

	/// <summary>
	/// This class has no matching clear method, and a null challenge is ignored.
	/// </summary>
	public static void SetChallengeCompleted(Models.MasterData_Challenge challenge)
	{
		if(challenge != null)
		{
			string challengeKey = string.Format(KEY_CHALLENGE_COMPLETED, challenge.challenge_id);
			SetBoolValue(challengeKey, true);
		}
	}

	public static bool IsChallengeCompleted(Models.MasterData_Challenge challenge)
	{
		bool isCompleted = false;
		
		if(challenge != null)
		{
			string challengeKey = string.Format(KEY_CHALLENGE_COMPLETED, challenge.challenge_id);
			isCompleted = GetBoolValue(challengeKey, false);
		}
		
		return isCompleted;
	}

	#endregion
	

	#region Card History

	/// <summary>
	/// Keyed by the master data card_id, whereas favorites use the UserCard id.
	/// </summary>
	public static void SetCardObtained(Models.MasterData_Card card)
	{
		if(card != null)
		{
			string cardKey = string.Format(KEY_CARD_HISTORY, card.card_id);
			SetBoolValue(cardKey, true);
		}
	}

	public static bool IsCardObtained(Models.MasterData_Card card)
	{
		bool isFavorite = false;
		
		if(card != null)
		{
			string cardKey = string.Format(KEY_CARD_HISTORY, card.card_id);
			isFavorite = GetBoolValue(cardKey, false);
		}
		
		return isFavorite;
	}

	/// <summary>
	/// A missing key means new, so marking a card as seen writes false rather than deleting the
	/// key.
	/// </summary>
	public static void SetCardNotNew(Models.MasterData_Card card)
	{
		if(card != null)
		{
			string cardKey = string.Format(KEY_CARD_NEW, card.card_id);
			SetBoolValue(cardKey, false);
		}
	}

	/// <summary>
	/// True for any card with no stored flag, and false for a null card.
	/// </summary>
	public static bool IsCardNew(Models.MasterData_Card card)
	{
		bool isFavorite = false;
		
		if(card != null)
		{
			string cardKey = string.Format(KEY_CARD_NEW, card.card_id);
			isFavorite = GetBoolValue(cardKey, true);
		}
		
		return isFavorite;
	}
	

	/// <summary>
	/// The gadget history and new flags mirror the card ones, keyed by gadget_id.
	/// </summary>
	public static void SetGadgetObtained(Models.MasterData_Gadget gadget)
	{
		if(gadget != null)
		{
			string gadgetKey = string.Format(KEY_GADGET_HISTORY, gadget.gadget_id);
			SetBoolValue(gadgetKey, true);
		}
	}

	public static bool IsGadgetObtained(Models.MasterData_Gadget gadget)
	{
		bool isFavorite = false;
		
		if(gadget != null)
		{
			string gadgetKey = string.Format(KEY_GADGET_HISTORY, gadget.gadget_id);
			isFavorite = GetBoolValue(gadgetKey, false);
		}
		
		return isFavorite;
	}

	public static void SetGadgetNotNew(Models.MasterData_Gadget gadget)
	{
		if(gadget != null)
		{
			string cardKey = string.Format(KEY_GADGET_NEW, gadget.gadget_id);
			SetBoolValue(cardKey, false);
		}
	}

	public static bool IsGadgetNew(Models.MasterData_Gadget gadget)
	{
		bool isFavorite = false;
		
		if(gadget != null)
		{
			string cardKey = string.Format(KEY_GADGET_NEW, gadget.gadget_id);
			isFavorite = GetBoolValue(cardKey, true);
		}
		
		return isFavorite;
	}

	#endregion
	

	#region Battle Settings

	/// <summary>
	/// Mode 0 is returned when nothing has been saved; what each int means is left to callers.
	/// </summary>
	public static void SetBattleInputMode(int battleInputMode)
	{
		SetIntValue(KEY_BATTLE_INPUT_MODE, battleInputMode);
	}
	
	public static int GetBattleInputMode()
	{
		return GetIntValue(KEY_BATTLE_INPUT_MODE, 0);
	}

    #endregion


    /// <summary>
    /// Stores one count per shop ID, overwritten on each call; an unknown shop reads as 0.
    /// </summary>
    public static void SetLimitExchangeItem(int shopID, int count)
    {
        string key = string.Format(KEY_LIMIT_EXCHANGE, shopID);
        SetIntValue(key, count);
    }

    public static int GetLimitExchangeItem(int shopID)
    {
        string key = string.Format(KEY_LIMIT_EXCHANGE, shopID);
        return GetIntValue(key, 0);
    }



    #region ADV Read

    /// <summary>
    /// Unread unless a true flag is stored for this adv_id; a null value counts as unread.
    /// </summary>
    public static bool IsADVRead(Models.MasterData_Adv adv)
	{
		if(adv != null)
		{
			string advKey = string.Format(KEY_ADV_READ, adv.adv_id);
			
			return GetBoolValue(advKey, false);
		}
		
		return false;
	}
	
	public static void SetADVRead(Models.MasterData_Adv adv)
	{
		if(adv != null)
		{
			string advKey = string.Format(KEY_ADV_READ, adv.adv_id);
			SetBoolValue(advKey, true);
		}
	}

    #endregion

    #region PostMigration

    public static void SetPostMigrationFlag()
    {
        SetBoolValue(KEY_POSTMIGRATION_KEY, true);
    }

    /// <summary>
    /// Clearing writes false instead of deleting the key, and the getter's false default makes both
    /// states read the same.
    /// </summary>
    public static void ClearPostMigrationFlag()
    {
        SetBoolValue(KEY_POSTMIGRATION_KEY, false);
    }

    public static bool IsPostMigrationFlagSet()
    {
        return GetBoolValue(KEY_POSTMIGRATION_KEY, false);
    }
	#endregion


	#region Birthday

	/// <summary>
	/// Stores an empty string rather than removing the key, which reads the same as never set.
	/// </summary>
	public static void ClearBirthday()
	{
		SetBirthday(string.Empty);
	}

	public static void SetBirthday(string birthday)
	{
		SetStringValue(KEY_BIRTHDAY, birthday);
	}
	public static string GetBirthday()
	{
		return GetStringValue(KEY_BIRTHDAY, string.Empty);
	}
	#endregion

	#region Monthly Balance

	/// <summary>
	/// Together these three keys hold the month, the year and the running expenses total.
	/// </summary>
	static string KEY_BALANCE_CURR_MONTH = "key_balance_curr_month";
	static string KEY_BALANCE_CURR_YEAR = "key_balance_curr_year";
	static string KEY_BALANCE_CURR_VALUE = "key_balance_curr_value";

	/// <summary>
	/// Reads the server clock through ApiManager and resets the stored total to 0 when the month or
	/// year differs, so a read can also write. The stored 0/0 never matches a real month, so the
	/// first call initialises the keys. Example: stored month 5 with server month 6 in the same
	/// year zeroes the total and returns 0; a following AddMonthlyExpenses(300) then stores 300.
	/// </summary>
	public static int GetMonthlyExpenses()
	{
		var cal = ApiManager.GetCurrentServerTime();
		var storedMonth = GetIntValue(KEY_BALANCE_CURR_MONTH, 0);
		var storedYear = GetIntValue(KEY_BALANCE_CURR_YEAR, 0);
		
		if (cal.Month != storedMonth || cal.Year != storedYear)
		{
			SetIntValue(KEY_BALANCE_CURR_MONTH, cal.Month);
			SetIntValue(KEY_BALANCE_CURR_YEAR, cal.Year);
			SetIntValue(KEY_BALANCE_CURR_VALUE, 0);
			return 0;
		}
		
		var result = GetIntValue(KEY_BALANCE_CURR_VALUE, 0);
		return result;
	}
	
	/// <summary>
	/// Calls GetMonthlyExpenses first so any month rollover is applied before the value is added.
	/// </summary>
	public static void AddMonthlyExpenses(int valueToAdd)
	{
		var curr = GetMonthlyExpenses();
		SetIntValue(KEY_BALANCE_CURR_VALUE, curr + valueToAdd);
	}

	#endregion

    #region News
    /// <summary>
    /// The stored long has no fixed meaning here, and it reads as 0 until set.
    /// </summary>
    public static void SetLastOpenNewsDate(long value)
    {
        SetLongValue(KEY_LAST_OPEN_NEWS, value);
    }

    public static long GetLastOpenNewsDate()
    {
        return GetlongValue(KEY_LAST_OPEN_NEWS, 0);
    }
    #endregion
    #endregion
}
