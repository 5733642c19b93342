/*
 * Holds the player's account state loaded from the server: profile, level and stamina, and owned
 * items, stones, cards, gadgets, characters, decks, quests, lessons, tickets, friends, challenges
 * and presents. It keeps this state in step with server responses. Hashtable payloads are applied
 * by the Merge/Replace/Refresh methods, several of which write into the UserInfos held by the
 * WebModelData singleton rather than into this instance. MergeRewardData and MergePresentData pass
 * one payload to those methods in a fixed order. Currency, purchase items, inventory sizes and
 * ticket slots are all stored as item counts and read back through GetItemCount. Level-based
 * limits come from a master-data level row cached per level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Models;

public class UserInfos : WebModelBase {

    /// <summary>
    /// Upper limit for the card inventory size; CanExpandInventory compares the CardInventoryMax
    /// item count against it.
    /// </summary>
    private const int MaxInventoryCount = 300;

	/// <summary>
	/// Zero-based index into deck. CurrentDeck clamps it and writes the clamped value back here.
	/// </summary>
	public int CurrentDeckIndex;

    /// <summary>
    /// Server-mapped fields, named as they appear in the loaded data. The max_* and
    /// expUntilNextLevel values are derived from the cached UserLevel row and are never stored.
    /// </summary>
    public string session { get; set; }
    public string nickname { get; set; }
    public string view_id { get; set; }
    public string auth_key { get; set; }
    public string support_code { get; set; }
    public int tutorial { get; set; }
    public string google_account { get; set; }
    public int max_friend_num { get { return UserLevel.max_friend_num; } }
    public int role { get; set; }
    public int level { get; set; }
    public long exp { get; set; }
    /// <summary>
    /// Remaining experience for this level, or 0 at max level. Example: required_exp 600 and exp
    /// 450 give 150.
    /// </summary>
    public long expUntilNextLevel { get { return IsMaxLevel ? 0 : UserLevel.required_exp - exp; } }
    public int stamina { get; set; }
    public int max_stamina { get { return UserLevel.max_stamina; } }
    public long stamina_ts { get; set; }
    /// <summary>
    /// Starts at -1, and RefreshStaminaData sets it back to -1 whenever server stamina data
    /// arrives.
    /// </summary>
    public long localStamina_ts { get; set; }
    public List<UserItemInfo> item { get; set; }
    public UserLoginInfos login { get; set; }
    public List<UserQuestModel> quest { get; set; }
    public List<UserCharacter> character { get; set; }
    public List<UserCard> card { get; set; }
    public List<UserGadget> gadget { get; set; }
    public List<UserDeck> deck { get; set; }
    public List<UserStone> stone { get; set; }
    public List<UserLesson> lesson { get; set; }
    public List<UserTicket> ticket { get; set; }
    public List<UserFriendModel> friend { get; set; }
    public List<Shop_Model> shop { get; set; }
    public UserChallengeContainer challenge_list { get; set; }
    public int support { get; set; }
    public List<int> achievement { get; set; }
    public List<int> title { get; set; }
    public UserPresentContainer present { get; set; }

    /// <summary>
    /// Creates an empty container for every list except achievement and title, and leaves present
    /// unset. Those three stay null until something assigns them.
    /// </summary>
    public UserInfos() {
        item = new List<UserItemInfo>();
        login = new UserLoginInfos();
        quest = new List<UserQuestModel>();
        character = new List<UserCharacter>();
        card = new List<UserCard>();
        gadget = new List<UserGadget>();
        deck = new List<UserDeck>();
        stone = new List<UserStone>();
        lesson = new List<UserLesson>();
        ticket = new List<UserTicket>();
        friend = new List<UserFriendModel>();
        shop = new List<Shop_Model>();
        challenge_list = new UserChallengeContainer();

        localStamina_ts = -1;
    }

    #region 表示用データ
   
    //使用中のデッキデータ
    public UserDeck CurrentDeck {
        // Returns null when there are no decks. Otherwise the index is clamped into range first.
        // Example: 3 decks and CurrentDeckIndex 5 gives index 2, and deck[2] is returned.
        get {
            if (deck.Count > 0) {
                CurrentDeckIndex = Mathf.Clamp(CurrentDeckIndex, 0, deck.Count - 1);
                return deck[CurrentDeckIndex];
            }
            return null;
        }
    }

    public UserDeck SupportDeck {
        // support is a 1-based deck number, and a value of 0 or less falls back to the first deck.
        // Example: support 2 returns deck[1]. Returns null when there are no decks.
        get {
            if (deck.Count > 0) {                
                UserDeck deck_t = new UserDeck();
                if (this.support > 0) {
                    deck_t = deck[this.support - 1];
                } else {
                    deck_t = deck[0];
                }
                return deck_t;
            }
            return null;
        }
    }
    #endregion

    #region 初期化
    
    /// <summary>
    /// Calls the base loader first, so the view_id check below sees whatever the base loader
    /// stored.
    /// </summary>
    public override void LoadData(Hashtable data) {
        base.LoadData(data);

        // ログアウトしていなければviewIDを保存しておく
        if (!String.IsNullOrEmpty(view_id))
        {
            PlayerPrefsHelper.SetViewID(view_id);
        }
    }
    
    /// <summary>
    /// Pads the deck list up to MaxDeckCount and never removes decks. Each new deck gets deck_id =
    /// count + 1 and is inserted at count, so the insert appends. Example: 1 deck with a max of 3
    /// adds decks 2 and 3.
    /// </summary>
    public void GenerateDecks() {
        while (deck.Count < MaxDeckCount) {
            UserDeck newDeck = new UserDeck();
            newDeck.deck_id = deck.Count + 1;
            deck.Insert(newDeck.deck_id-1, newDeck);
        }
    }
    #endregion

    #region ユーザーデータ
    /// <summary>
    /// Never less than 1, even without level data or when max_deck_num is 0.
    /// </summary>
    public int MaxDeckCount {
        get {
            if (UserLevel != null)
            {
                return Mathf.Max(UserLevel.max_deck_num, 1);
            }
            else
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// Cache for the master row of the current level.
    /// </summary>
    private MasterData_UserLevel _cachedUserLevel;
    public MasterData_UserLevel UserLevel
    {
        get
        {
            // The row is fetched again whenever level changes. Example: after level goes from 4 to
            // 5 the cached row's level is 4, so row 5 is looked up.
            if (_cachedUserLevel == null || _cachedUserLevel.level != this.level)
            {
                _cachedUserLevel = MonoSingleton<WebModelData>.GetInstance.MasterData.UserLevels.GetUserLevelForLevel(this.level);
            }
            return _cachedUserLevel;
        }
    }

    public float ExpRatio {
        // Stays 1.0 at max level or when required_exp is 0 or negative. Otherwise it is exp
        // divided by required_exp, read from the singleton's UserInfos. Example: 150 / 600 = 0.25.
        get {
            float ratio = 1.0f;
            if (!this.IsMaxLevel && MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.required_exp > 0) {
                ratio = (float)MonoSingleton<WebModelData>.GetInstance.UserInfos.exp / (float)MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.required_exp;
            }
            return ratio;
        }
    }
    
    public bool IsMaxLevel {
        get {
            // Compares level against the MaxUserLevel config value, passing 99 as the second
            // argument.
            var maxUserLevel = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(MasterData_Configs.ConfigKeys.MaxUserLevel, 99);
            return level >= maxUserLevel;
        }
    }
    
    public bool AnyDeckContainsUserCard(int userCardID) {
        return deck.Exists(x => x.ContainsUserCard(userCardID));
    }
    
    public bool AnyDeckContainsGadget(int userGadgetID) {
        return deck.Exists(x => x.ContainsGadget(userGadgetID));
    }
    
    /// <summary>
    /// True at or above max_stamina. SetStamina clamps only at 0, so values above the max are kept.
    /// </summary>
    public bool IsStaminaFull() {
        return stamina >= max_stamina;
    }
    
    public void SetStamina(int newStamina) {
        stamina = Mathf.Max(newStamina, 0);
    }
    
    public void AddStamina(int addStamina) {
        SetStamina(stamina + addStamina);
    }
    
    public void RefreshUserExpData(Hashtable data) {
        if (data != null) {
            if (data.ContainsKey("exp")) {
                // The value must arrive boxed as a long. Unboxing needs the exact type, so a boxed
                // int here throws InvalidCastException.
                var tmp_exp = (int)(long)data["exp"];
                exp = tmp_exp;
            }
            if (data.ContainsKey("level")) {
                var tmp_level = (int)(long)data["level"];
                level = tmp_level;
            }
        }
    }
    
    public void RefreshStaminaData(Hashtable data) {
        if (data != null) {
            // Stamina changes only when both stamina and stamina_ts are present. A lone value is
            // ignored, so count and timestamp always change together.
            if (data.ContainsKey("stamina")) {
                if (data.ContainsKey("stamina_ts")) {                    
                    var tmpStamina = (int)(long)data["stamina"];
                    var tmpStaminaTS = (long)data["stamina_ts"];
                    SetStamina(tmpStamina);
                    stamina_ts = tmpStaminaTS;
                    localStamina_ts = -1;
                }
            }
        }
    }

    /// <summary>
    /// Applies the nested "user" table, updating exp/level and then stamina. It does nothing when
    /// that key is absent.
    /// </summary>
    public void RefreshUserData(Hashtable data) {
        if (data != null) {
            if (data.ContainsKey("user")) {
                var userdata = data["user"] as Hashtable;
                RefreshUserExpData(userdata);
                RefreshStaminaData(userdata);
            }
        }
    }
    
    public int GetItemCount(MasterData_Item.Items itemID) {
        // Item counts are looked up by matching the enum's integer value against UserItemInfo.id.
        // An item the user never owned reads as 0.
        var itemInfo = item.Find(x => x.id == (int)itemID);
        if (itemInfo != null) {
            return itemInfo.num;
        }
        return 0;
    }
    
    /// <summary>
    /// Creates the entry if it is missing and clamps negative counts to 0. Returns the stored
    /// value, so asking for -5 returns 0.
    /// </summary>
    public int SetItemCount(MasterData_Item.Items itemID, int newCount) {
        var itemInfo = item.Find(x => x.id == (int)itemID);
        if (itemInfo == null) {
            itemInfo = new UserItemInfo();
            itemInfo.id = (int)itemID;
            itemInfo.num = Mathf.Max(newCount,0);
            
            item.Add(itemInfo);
        } else {
            itemInfo.num = Mathf.Max(newCount,0);
        }
        return itemInfo.num;
    }

    public UserStone GetUserStone(int stoneID) {
        var userStone = stone.Find(x => x.id == stoneID);
        return userStone;
    }
    
    public void SetStoneCount(int stoneID, int count) {
        var userStone = GetUserStone(stoneID);
        if (userStone != null) {
            userStone.num = Mathf.Max(count, 0);
        } else {
            var newUserStone = new UserStone();
            newUserStone.id = stoneID;
            newUserStone.num = Mathf.Max(count, 0);
            stone.Add(newUserStone);
        }
    }
    
    public int GetStoneCount(int stoneID) {
        var userStone = GetUserStone(stoneID);
        if (userStone != null) {
            return userStone.num;
        }
        return 0;
    }
    
    /// <summary>
    /// Read, add, write. A negative purchasedCount that would go below zero leaves the count at 0.
    /// </summary>
    public void AddPaidPurchaseItem(int purchasedCount) {
        var paidPurchaseItemCount = GetItemCount(MasterData_Item.Items.PaidPurchaseItem);
        paidPurchaseItemCount += purchasedCount;
        SetItemCount(MasterData_Item.Items.PaidPurchaseItem, paidPurchaseItemCount);
    }
    
    public int GetTotalPurchaseItemCount() {
        // Sum of the free and paid purchase item counts.
        return GetItemCount(MasterData_Item.Items.FreePurchaseItem) + GetItemCount(MasterData_Item.Items.PaidPurchaseItem);
    }
    
    public int GetInGameCurrency() {
        return GetItemCount(MasterData_Item.Items.InGameCurrency);
    }
    
    public int GetCardInventorySize() {
        return GetItemCount(MasterData_Item.Items.CardInventoryMax);
    }
    
    public int GetGadgetInventorySize() {
        return GetItemCount(MasterData_Item.Items.GadgetInventoryMax);
    }
    
    public int GetFreeGachaPoints() {
        return GetItemCount(MasterData_Item.Items.HeroPoint);
    }
    
    /// <summary>
    /// True while the CardInventoryMax count is below MaxInventoryCount. Example: 290 gives true,
    /// 300 gives false.
    /// </summary>
    public bool CanExpandInventory() {
        return GetCardInventorySize() < MaxInventoryCount;
    }
    
    /// <summary>
    /// Writes only the card inventory size. The gadget size is a separate item.
    /// </summary>
    public void SetInventorySize(int newSize)
    {
        SetItemCount(MasterData_Item.Items.CardInventoryMax, newSize);
    }
    
    public UserCard GetUserCardForID(int id)
    {
        return card.Find(x => x.id == id);
    }
    
    public UserGadget GetUserGadgetForID(int id)
    {
        return gadget.Find(x => x.id == id);
    }
    
    /// <summary>
    /// An id already present is routed to RefreshUserCard, so the list holds at most one card per
    /// id. A new card is also registered with MainUI_CardEntryContainer and its master card is
    /// marked obtained.
    /// </summary>
    public void AddUserCard(UserCard newCard)
    {
        if (card.Exists(x => x.id == newCard.id))
        {
            RefreshUserCard(newCard);
        }
        else
        {
            card.Add(newCard);
            MainUI_CardEntryContainer.AddUserCard(newCard);
            newCard.Card.IsObtained = true;
        }
    }
    
    public void RemoveUserCard(int userCardID)
    {
        // A missing id is ignored. The UI container entry is removed before the list entry.
        UserCard userCard = card.Find(x => x.id == userCardID);
        if (userCard != null)
        {
            MainUI_CardEntryContainer.RemoveUserCard(userCard);
            card.Remove(userCard);
        }
    }
    
    public void RefreshUserCard(UserCard newCard)
    {
        // Works together with AddUserCard: each method hands off only in the case the other one
        // handles, so the pair never calls back and forth more than once.
        var index = card.FindIndex(x => x.id == newCard.id);
        if (index < 0)
        {
            AddUserCard(newCard);
        }
        else
        {
            // Takes the old object out of the UI container before replacing it in the list, so the
            // container never holds both the old and new card for the same id.
            MainUI_CardEntryContainer.RemoveUserCard(card[index]);
            card[index] = newCard;
            MainUI_CardEntryContainer.AddUserCard(newCard);
            newCard.Card.IsObtained = true;
        }
    }
    
    /// <summary>
    /// Same upsert pattern as AddUserCard, mirrored into MainUI_GadgetEntryContainer.
    /// </summary>
    public void AddUserGadget(UserGadget newGadget)
    {
        if (gadget.Exists(x => x.id == newGadget.id))
        {
            RefreshUserGadget(newGadget);
        }
        else
        {
            gadget.Add(newGadget);
            MainUI_GadgetEntryContainer.AddUserGadget(newGadget);
            newGadget.Gadget.IsObtained = true;
        }
    }
    
    public void RemoveUserGadget(int userGadgetID) {
        UserGadget userGadget = gadget.Find(x => x.id == userGadgetID);
        if (userGadget != null)
        {
            MainUI_GadgetEntryContainer.RemoveUserGadget(userGadget);            
            gadget.Remove(userGadget);
        }
    }
    
    public void RefreshUserGadget(UserGadget newGadget)
    {
        // Replaces in place so list order is kept. The UI entry is swapped out and back in the
        // same way as for cards.
        var index = gadget.FindIndex(x => x.id == newGadget.id);
        if (index < 0)
        {
            AddUserGadget(newGadget);
        }
        else
        {
            MainUI_GadgetEntryContainer.RemoveUserGadget(gadget[index]);
            gadget[index] = newGadget;
            MainUI_GadgetEntryContainer.AddUserGadget(newGadget);
            newGadget.Gadget.IsObtained = true;
        }
    }
    
    /// <summary>
    /// Characters are upserted by id with no UI mirroring. Refresh and Add hand off to each other
    /// the same way as for cards.
    /// </summary>
    public void RefreshUserCharacter(UserCharacter newCharacter)
    {
        var index = character.FindIndex(x => x.id == newCharacter.id);
        if (index < 0) {
            AddUserCharacter(newCharacter);
        } else {
            character[index] = newCharacter;
        }
    }
    public void AddUserCharacter(UserCharacter newCharacter)
    {
        if (character.Exists(x => x.id == newCharacter.id))
        {
            RefreshUserCharacter(newCharacter);
        }
        else
        {
            character.Add(newCharacter);
        }
    }
    
    public UserCharacter GetUserCharacterForCharacterID(int CharacterID)
    {
        // Matches on character_id, not on the user-character id, and returns the first match or
        // null.
        return character.Find(x => x.character_id == CharacterID);
    }
    /// <summary>
    /// Returns 1 when the card is null or the user has no character for it.
    /// </summary>
    public int GetUserCharacterLevelForCard(MasterData_Card card)
    {
        if(card != null)
        {
            UserCharacter userChara = GetUserCharacterForCharacterID(card.character_id);
            if(userChara != null)
            {
                return userChara.level;
            }
        }
        return 1;
    }
    
    /// <summary>
    /// Counts cards whose IsLuckMax is true. The empty-list branch gives the same 0 as the loop
    /// would.
    /// </summary>
    public int GetUserLuckMaxCardNum()
    {
        if (card.Count > 0)
        {
            int luckMaxCardNum = 0;
            foreach (var cardData in card)
            {
                if (cardData.IsLuckMax)
                {
                    luckMaxCardNum++;
                }
            }
            return luckMaxCardNum;
        }
        return 0;
    }
    
    public UserQuestModel GetUserQuestFromQuestID(int questID)
    {
        UserQuestModel questModel = null;
        questModel = quest.Find(x => x.quest_id == questID);
        return questModel;
    }
    
    /// <summary>
    /// The first play of a quest creates an entry with total 1 and win 1 or 0. Later plays add 1 to
    /// total and add 1 to wins only on a win.
    /// </summary>
    public void AddQuestCompletedCount(int questID, bool win)
    {
        var questModel = GetUserQuestFromQuestID(questID);
        if (questModel == null) {
            questModel = new UserQuestModel();
            questModel.quest_id = questID;
            questModel.total_cnt = 1;
            questModel.win_cnt = win ? 1 : 0;
            quest.Add(questModel);
        } else {
            questModel.total_cnt += 1;
            questModel.win_cnt += win ? 1 : 0;
        }
    }
    
    /// <summary>
    /// Sum of total_cnt over all quest entries.
    /// </summary>
    public int GetTotalQuestCount()
    {
        if (quest.Count > 0)
        {
            int totalQuestCount = 0;
            foreach (var questModel in quest)
            {
                totalQuestCount += questModel.total_cnt;
            }
            return totalQuestCount;
        }
        return 0;
    }
    
    /// <summary>
    /// Sum of win_cnt over all quest entries.
    /// </summary>
    public int GetTotalQuestClearCount()
    {
        if (quest.Count > 0)
        {
            int clearQuestCount = 0;
            foreach (var questModel in quest)
            {
                clearQuestCount += questModel.win_cnt;
            }
            return clearQuestCount;
        }
        return 0;
    }
    
    /// <summary>
    /// Pads title with zeros to at least three slots before writing the first three.
    /// </summary>
    public void UpdateTitle(int id1, int id2, int id3) {
        while (title.Count < 3) {
            title.Add(0);
        }
          
        title[0] = id1;
        title[1] = id2;
        title[2] = id3;
    }
    
    /// <summary>
    /// Also pads the list, so reading titles can grow a short list to three zeros.
    /// </summary>
    public void GetTitleIds(out int id1, out int id2, out int id3) {
        while (title.Count < 3) {
            title.Add(0);
        }
         
        id1 = title[0];
        id2 = title[1];
        id3 = title[2];
    }
    
    /// <summary>
    /// Ignores ids already held, so achievement has no duplicates.
    /// </summary>
    public void AddAchievement(int id) {
        if (!achievement.Contains(id)) {
            achievement.Add(id);
        }
    }
    
    // マイレッスン
    public UserLesson[] GetFreeLessons()
    {
        // Free lessons are those with lesson_type 0. GetRareLessons returns every other type, so
        // the two arrays split the list with no overlap.
        return lesson.FindAll(x => x.MasterLesson.lesson_type == 0).ToArray();
    }
    
    public UserLesson[] GetRareLessons()
    {
        return lesson.FindAll(x => x.MasterLesson.lesson_type != 0).ToArray();
    }
    
    /// <summary>
    /// Counts lessons whose IsFinishLesson returns true.
    /// </summary>
    public int GetFinishLessonNum() {
        int finish = 0;
        foreach (var userLesson in lesson) {
            if (userLesson.IsFinishLesson()) ++finish;
        }
        return finish;
    }
    
    // チケット
    public UserTicket[] GetUnUsedTickets()
    {
        // Tickets for which AbleToUseTicket is true.
        return ticket.FindAll(x => x.AbleToUseTicket()).ToArray();
    }
    
    public void AddUserTicket(UserTicket ticket)
    {
        // Capacity is the TicketLessonSlot item count. When the list is full, the ticket is
        // dropped without any signal. With 0 slots nothing is ever added.
        if (this.ticket.Count >= GetItemCount(MasterData_Item.Items.TicketLessonSlot)) {
            return;
        }
        
        this.ticket.Add(ticket);
    }
    
    //受け取ったユーザー情報をマージする
    public List<int> MergeAchievementsFromHashtable(Hashtable data) {
        // Returns null when there is no "achievement" key. The returned list holds every id in the
        // payload, including ids already owned, while AddAchievement stores only new ones.
        List<int> newAchievements = null;
        if (data != null) {
            if (data.ContainsKey("achievement")) {
                var achievementData = data["achievement"] as ArrayList;
                newAchievements = new List<int>();
                for (int i = 0; i < achievementData.Count; ++i) {
                    // Each entry must be a boxed long, as with exp above.
                    var id = (int)(long)achievementData[i];
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.AddAchievement(id);
                    newAchievements.Add(id);
                }
            }
        }
        return newAchievements;
    }

    /// <summary>
    /// Replaces the singleton's present container as a whole instead of merging. Returns null when
    /// there is no "present" key.
    /// </summary>
    public UserPresentContainer ReplacePresentsFromHashtable(Hashtable data) {
        UserPresentContainer presents = null;
        if (data != null) {
            if (data.ContainsKey("present")) {
                var presentData = data["present"] as Hashtable;
                presents = new UserPresentContainer();
                presents.LoadData(presentData);
                MonoSingleton<WebModelData>.GetInstance.UserInfos.present = presents;
            }
        }
        return presents;
    }
    
    /// <summary>
    /// Returns null when "ticket" is missing or not an ArrayList. The returned list holds every
    /// parsed ticket, including any that AddUserTicket declined because the slots were full.
    /// </summary>
    public List<UserTicket> MergeTicketsFromHashtable(Hashtable data) {
        List<UserTicket> tickets = null;
        if (data != null) {
            if (data.ContainsKey("ticket")) {
                var ticketData = data["ticket"] as ArrayList;
                if (ticketData != null) {
                    tickets = new List<UserTicket>();
                    for (int i = 0; i < ticketData.Count; ++i) {
                        var newTicket = new UserTicket();
                        var hashtable = ticketData[i] as Hashtable;
                        newTicket.LoadData(hashtable);
                        MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserTicket(newTicket);
                        tickets.Add(newTicket);
                    }
                }
            }
        }
        return tickets;
    }

    /// <summary>
    /// Stone counts in the payload are absolute: SetStoneCount overwrites or creates each entry,
    /// and nothing is added to the existing count.
    /// </summary>
    public List<UserStone> MergeStonesFromHashtable(Hashtable data) {
        List<UserStone> newStones = null;
        if (data != null) {
            if (data.ContainsKey("stone")) {
                var stones = data["stone"] as ArrayList;
                if (stones != null) {
                    newStones = new List<UserStone>();
                    for (int i = 0; i < stones.Count; ++i) {
                        var newStone = new UserStone();
                        var hashtable = stones[i] as Hashtable;
                        newStone.LoadData(hashtable);
                        MonoSingleton<WebModelData>.GetInstance.UserInfos.SetStoneCount(newStone.id,newStone.num);
                        newStones.Add(newStone);
                    }
                }
            }
        }
        return newStones;
    }

    public void ReplaceLessonsFromHashtable(Hashtable data) {
        // Cleared before the null check, so a null payload or a missing "lesson" key leaves the
        // list empty.
        this.lesson.Clear();

        if (data != null) {
            if (data.ContainsKey("lesson")) {
                var lessons = data["lesson"] as ArrayList;
                if (lessons != null) {
                    for (int i = 0; i < lessons.Count; ++i) {
                        var newLesson = new UserLesson();
                        var hashtable = lessons[i] as Hashtable;
                        newLesson.LoadData(hashtable);
                        this.lesson.Add(newLesson);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The challenge lists are cleared only when "challenge_list" is present, and otherwise left as
    /// they were. Cleared entries are rebuilt from the payload into this instance.
    /// </summary>
    public void ReplaceChallengesFromHashtable(Hashtable data) {
        if (data != null) {
            if (data.ContainsKey("challenge_list")) {
                challenge_list.cleared.Clear();
                challenge_list.doing.Clear();
                
                var challenges = data["challenge_list"] as Hashtable;
                if(challenges.ContainsKey("cleared"))
                {
                    var cleared = challenges["cleared"] as ArrayList;

                    for (int i = 0; i < cleared.Count; ++i) {
                        var cls = cleared[i] as Hashtable;
                        var new_cleared = new UserChallengeCleared();
                        new_cleared.LoadData(cls);
                        this.challenge_list.cleared.Add(new_cleared);
                    }
                }

                if(challenges.ContainsKey("doing"))
                {
                    var doing = challenges["doing"] as ArrayList;

                    for (int i = 0; i < doing.Count; ++i) {
                        var d = doing[i] as Hashtable;
                        // Each doing entry is passed to UpdateChallenge on the singleton's
                        // UserInfos, which overwrites the count for a known id or appends a new
                        // entry.
                        var challenge_id = (int)(long)d["challenge_id"];
                        var count = (int)(long)d["count"];
                        
                        MonoSingleton<WebModelData>.GetInstance.UserInfos.UpdateChallenge(challenge_id, count);
                    }
                }
            }
        }
    }

    public void ReplaceFriendsFromHashtable(Hashtable data) {
        // Always cleared first, like lessons, so a payload without "friend" empties the list.
        this.friend.Clear();
        if (data != null) {
            if (data.ContainsKey("friend")) {
                var friends = data["friend"] as ArrayList;
                for (int i = 0; i < friends.Count; ++i) {
                    var new_friend = new UserFriendModel();
                    var hashtable = friends[i] as Hashtable;
                    new_friend.LoadData(hashtable);
                    this.friend.Add(new_friend);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the stone and ticket merges, this returns an empty list rather than null when there
    /// is no "item" key. Counts are absolute and are written through SetItemCount.
    /// </summary>
    public List<UserItemInfo> MergeItemsFromHashtable(Hashtable data) {
        var newItems = new List<UserItemInfo>();
        if(data != null)
        {
            if(data.ContainsKey("item"))
            {
                var items = data["item"] as ArrayList;
                for (int i = 0; i < items.Count; ++i) {
                    var newItem = new UserItemInfo();
                    var hashtable = items[i] as Hashtable;
                    newItem.LoadData(hashtable);
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.SetItemCount(newItem.ItemID,newItem.num);
                    newItems.Add(newItem);
                }
            }
        }
        return newItems;
    }
    
    public List<UserGadget> AddNewGadgetsFromHashtable(Hashtable data) {
        var newGadgets = new List<UserGadget>();
        if(data != null)
        {
            if(data.ContainsKey("gadget"))
            {
                var gadgets = data["gadget"] as ArrayList;
                for (int i = 0; i < gadgets.Count; ++i) {
                    var newGadget = new UserGadget();
                    var hashtable = gadgets[i] as Hashtable;
                    newGadget.LoadData(hashtable);
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserGadget(newGadget);
                    newGadgets.Add(newGadget);
                }
            }
        }
        return newGadgets;
    }

    /// <summary>
    /// Also adds "character" entries through AddUserCharacter, but only cards are returned.
    /// </summary>
    public List<UserCard> AddNewCardsFromHashtable(Hashtable data) {
        var newCards = new List<UserCard>();
        if (data != null) {
            if (data.ContainsKey("card")) {
                var cards = data["card"] as ArrayList;
                for (int i = 0; i < cards.Count; ++i) {
                    var newCard = new UserCard();
                    var hashtable = cards[i] as Hashtable;
                    newCard.LoadData(hashtable);
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserCard(newCard);
                    newCards.Add(newCard);
                }
            }
        }
        if (data != null) {
            if (data.ContainsKey("character")) {
                var characters = data["character"] as ArrayList;
                for (int i = 0; i < characters.Count; ++i) {
                    var newCharacter = new UserCharacter();
                    var hashtable = characters[i] as Hashtable;
                    newCharacter.LoadData(hashtable);
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserCharacter(newCharacter);
                }
            }
        }
        
        return newCards;

    }

    /// <summary>
    /// Reward contents are applied first. Because items come before tickets, a TicketLessonSlot
    /// count in the same reward is already in place when AddUserTicket checks capacity. Exp, level
    /// and stamina from the outer "user" table and top-level achievements are applied after.
    /// </summary>
    void MergeData(Hashtable data, Hashtable rewardData) {
        if (rewardData != null) {
            MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(rewardData);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeStonesFromHashtable(rewardData);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeTicketsFromHashtable(rewardData);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeAchievementsFromHashtable(rewardData);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewCardsFromHashtable(rewardData);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewGadgetsFromHashtable(rewardData);
        }
        
        if (data != null) {
            MonoSingleton<WebModelData>.GetInstance.UserInfos.RefreshUserData(data);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeAchievementsFromHashtable(data);
        }
    }

    /// <summary>
    /// The reward is read from the "reward" key. Nothing happens when that key is absent.
    /// </summary>
    public void MergeRewardData(Hashtable data) {
        if (data != null) {
            if (data.ContainsKey("reward")) {
                var rewardData = data["reward"] as Hashtable;
                MergeData(data, rewardData);
            }
        }
    }

    /// <summary>
    /// Same as MergeRewardData, but the payload is read from the "result" key.
    /// </summary>
    public void MergePresentData(Hashtable data) {
        if (data != null) {
            if (data.ContainsKey("result")) {
                var rewardData = data["result"] as Hashtable;
                MergeData(data, rewardData);
            }
        }
    }

    #endregion
    
    /// <summary>
    /// Upsert by challenge id. The count is replaced, not added to.
    /// </summary>
    public void UpdateChallenge(int challengeID, int newCount)
    {
        UserChallengeInfo doingChallenge = GetDoingChallengeForID(challengeID);
        if (doingChallenge != null)
        {
            doingChallenge.count = newCount;
        }
        else
        {
            UserChallengeInfo challengeInfo = new UserChallengeInfo();
            challengeInfo.challenge_id = challengeID;
            challengeInfo.count = newCount;
            challenge_list.doing.Add(challengeInfo);
        }
    }
    
    public UserChallengeInfo GetDoingChallengeForID(int challengeID)
    {
        var userChallengeInfo = challenge_list.doing.Find(x => x.challenge_id == challengeID);
        return userChallengeInfo;
    }
    
    /// <summary>
    /// Moves a challenge from doing to cleared. It appends to cleared without checking whether that
    /// id is already there.
    /// </summary>
    public void SetChallengeCleared(MasterData_Challenge challengeInfo)
    {
        UserChallengeInfo doingChallenge = GetDoingChallengeForID(challengeInfo.challenge_id);
        if (doingChallenge != null)
        {
            challenge_list.doing.Remove(doingChallenge);
        }
        challenge_list.cleared.Add(new UserChallengeCleared() { challenge_id = challengeInfo.challenge_id });
    }
    
    #region SNSシステム
    
    /// <summary>
    /// Friends whose GetUserState equals the given state.
    /// </summary>
    public List<UserFriendModel> GetFriendUserList(UserFriendModel.UserState state)
    {
        return friend.FindAll(x => x.GetUserState == state);
    }
    
    public int GetFriendUserListCount(UserFriendModel.UserState state)
    {
        var friends = friend.FindAll(x => x.GetUserState == state);
        return friends.Count;
    }
    
    public void UpdateFriendUserList(string userViewID, bool follow)
    {
        // Each friend with this view_id is followed or unfollowed, and the same change is applied
        // to the matching entry in CurrentSupports, if any, so both views agree.
        if (friend.Exists(x => x.user.view_id == userViewID))
        {
            for (int i = 0; i < friend.Count; i++)
            {            
                if (friend[i].user.view_id == userViewID)
                {
                    if (follow)
                    {
                        friend[i].Follow();
                    }
                    else
                    {
                        friend[i].UnFollow();
                    }
                    if(MonoSingleton<WebModelData>.GetInstance.CurrentSupports != null)
                    {
                        UserFriendModel cSupport = MonoSingleton<WebModelData>.GetInstance.CurrentSupports.Find(x => x != null && x.user != null && x.user.view_id == userViewID);            
                        if(cSupport!=null)
                        {
                            if (follow)
                            {
                                cSupport.Follow();
                            }
                            else
                            {
                                cSupport.UnFollow();
                            }
                        }
                    }

                }
            }
            // After the change, drops every friend whose state has become None.
            friend.RemoveAll(x => x.GetUserState == UserFriendModel.UserState.None);
        }
    }
    
    public bool IsExistFriend(string userViewID)
    {
        return friend.Exists(x => x.user.view_id == userViewID);
    }
    
    public bool IsFollowing(string userViewID)
    {
        return friend.Exists(x => x.user.view_id == userViewID && (x.GetUserState == UserFriendModel.UserState.Follow || x.GetUserState == UserFriendModel.UserState.FollowEachOther));
    }
    
    /// <summary>
    /// 0 means the user is not in the list, 1 means Follow, 2 means Follower, and 3 covers every
    /// other state, such as FollowEachOther.
    /// </summary>
    public int FollowingState(string userViewID)
    {
        if (!friend.Exists(x => x.user.view_id == userViewID))
        {
            return 0;        
        }
        else if (friend.Exists(x => x.user.view_id == userViewID && x.GetUserState == UserFriendModel.UserState.Follow))
        {
            return 1;
        }
        else if (friend.Exists(x => x.user.view_id == userViewID && x.GetUserState == UserFriendModel.UserState.Follower))
        {
            return 2;
        }
        else
        {
            return 3;        
        }

    }
    
    /// <summary>
    /// Marks the user as followed and appends without checking for an existing entry with the same
    /// view_id.
    /// </summary>
    public void AddFollowList(UserFriendModel user)
    {
        user.Follow();
        friend.Add(user);
    }
    
    public void GetFirstFriendInfo(out int now_friend, out int max_friend)
    {
        // Looks only at challenges with type_id 9. max_friend ends as the largest target count
        // among them. now_friend takes the count of any in-progress entry, and a cleared or
        // completed challenge with no in-progress entry raises it to that challenge's target.
        // Example: targets 5 (cleared), 10 (in progress at 7) and 20 (not started), in that order,
        // give max 20 and now 7.
        var challenges = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.Challenges;
        var filterChallenges = challenges.FindAll(x => x.type_id == 9);
        max_friend = 0; //友人最大数
        now_friend = 0; //実行中の進捗対象数
        for (int i = 0; i < filterChallenges.Count; i++)
        {
            if (max_friend < filterChallenges[i].count)
            {
                max_friend = filterChallenges[i].count;
            }
            UserChallengeInfo info = GetDoingChallengeForID(filterChallenges[i].challenge_id);
            
            if (info != null)
            {
                // Overwrites rather than takes the larger value, so a later in-progress challenge
                // in list order decides the result.
                now_friend = info.count;
            }else if (filterChallenges[i].IsCleared || filterChallenges[i].IsCompleted)
            {
                //クリア済Challengeを確認し、実行中の設定がない場合、
                if (now_friend < filterChallenges[i].count)
                {
                    now_friend = filterChallenges[i].count;
                }
            }
        }
    }
    
    #endregion
    
    /// <summary>
    /// Checks whether adding the reward would exceed a cap. Null info or missing master data gives
    /// false, and object types with no check give true.
    /// </summary>
    public bool CanGetItems(IRewardInfo info)
    {
        if (info == null)
        {
            return false;
        }
        var objectType = info.ObjectType;
        if (objectType == ApiConstants.ObjectTypes.Item)
        {
            var itemInfo = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(info.object_id);
            if (itemInfo == null)
            {
                // マスターデータがない
                return false;
            }
            
            // 所持数が最大数をオーバーしていたらfalseを返す
            var userItem = item.Find(x => x.id == info.object_id);
            var currentItemNum = 0;
            if (userItem != null)
            {
                currentItemNum = userItem.num;
            }
            // A max_count of 0 means no cap. Example: cap 99, holding 95, receiving 5 gives 100 >
            // 99, so false.
            if (itemInfo.max_count != 0 && info.num + currentItemNum > itemInfo.max_count)
            {
                return false;
            }
        }
        else if (objectType == ApiConstants.ObjectTypes.Stone)
        {
            var stoneInfo = MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(info.object_id);
            if (stoneInfo == null)
            {
                // マスターデータがない
                return false;
            }
            
            // 所持数が最大数をオーバーしていたらfalseを返す
            var userStone = stone.Find(x => x.id == info.object_id);
            var currentStoneNum = 0;
            if(userStone != null) 
            {
                currentStoneNum = userStone.num;
            }
            // A limit_num of 0 means no limit, as with items.
            if (stoneInfo.limit_num != 0 && info.num + currentStoneNum > stoneInfo.limit_num)
            {
                return false;
            }
        }
        else if (objectType == ApiConstants.ObjectTypes.Ticket)
        {
            // Tickets are capped by the TicketLessonSlot item count, the same capacity that
            // AddUserTicket enforces.
            if (info.num + this.ticket.Count > GetItemCount(MasterData_Item.Items.TicketLessonSlot))
            {
                return false;
            }
        }
        return true;
    }
}
