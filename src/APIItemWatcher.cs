/*
 * Lets a logged-in user set the count of chosen currencies and items, and of each stone in master
 * data, from the debug menu. Each section picks one entry with toggles laid out two per row, loads
 * its current count from UserInfos, adjusts it with - and + buttons, and sends it with SET. SET
 * goes through DoAPICall, which shows a loading icon and records the request ID. OnApiResultEvent,
 * subscribed in OnAwake and removed in OnDestroy, closes the icon and refreshes the user info UI
 * only for recorded IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Models;

class APIItemWatcher : ADebugWatcher {
	#region User defined
	/// <summary>
	/// Position in this list is what CurrentItemType stores, so reordering entries changes which
	/// item a stored index selects.
	/// </summary>
	public static readonly List<KeyValuePair<string, MasterData_Item.Items>> PresentIDs = new List<KeyValuePair<string,MasterData_Item.Items>>
	{
		new KeyValuePair<string, MasterData_Item.Items>("Charge currency" , MasterData_Item.Items.PaidPurchaseItem),
		new KeyValuePair<string, MasterData_Item.Items>("Free currency" , MasterData_Item.Items.FreePurchaseItem),
		new KeyValuePair<string, MasterData_Item.Items>("Game currency" , MasterData_Item.Items.InGameCurrency),
		new KeyValuePair<string, MasterData_Item.Items>("Gacha point" , MasterData_Item.Items.HeroPoint),
		new KeyValuePair<string, MasterData_Item.Items>("Inventory" , MasterData_Item.Items.CardInventoryMax),
		new KeyValuePair<string, MasterData_Item.Items>("Lesson SHORT" , MasterData_Item.Items.SubGame_Short),
		new KeyValuePair<string, MasterData_Item.Items>("Lesson MEDIUIM" , MasterData_Item.Items.SubGame_Medium),
		new KeyValuePair<string, MasterData_Item.Items>("Lesson LONG" , MasterData_Item.Items.SubGame_Long),
	};
	#endregion

	#region Consts
	private const float ButtonWidth = 50.0f;
	private const float ButtonHeight = 50.0f;
	#endregion

	#region Class impl
	private int CurrentItemType = 0;
	/// <summary>
	/// Count being edited: loaded from UserInfos when an entry is picked, changed by the buttons,
	/// and sent on SET.
	/// </summary>
	private int CurrentItemCount = 0;
	/// <summary>
	/// False until the selected item's count is first loaded from UserInfos; stonesInitialized is
	/// the same for the stones.
	/// </summary>
	private bool initialized = false;
	private bool stonesInitialized = false;
	/// <summary>
	/// Amount per - or + press; for example, 250 minus one press gives 150, while 50 minus one
	/// press is clamped to 0.
	/// </summary>
	private int ItemStep = 100;

	/// <summary>
	/// Position in MasterData.Stones.Stones, not a stone_id.
	/// </summary>
	private int CurrentStoneType = 0;
	private int CurrentStoneCount = 0;
	private int StoneStep = 100;

	/// <summary>
	/// Only results whose IDs are in this list are handled, so requests pushed by other code are
	/// ignored here.
	/// </summary>
	private List<int> CurrentRequestIDs = new List<int>();

	private Vector2 ScrollViewPos = Vector2.zero;
	#endregion

	#region Mono process
	public override string Title {
		get { return "API items"; }
	}

	protected override void OnAwake () {
		base.OnAwake();

		ApiManager.GetInstance.OnApiResultEvent += OnApiResultEvent;
	}

	public override void OnDestroy() {
		if (ApiManager.HasInstance()){
			ApiManager.GetInstance.OnApiResultEvent -= OnApiResultEvent;
		}

	}

	protected override void OnDisplayGUI () {
		// Nothing is drawn before login.
		if (WebModelData.GetInstance.UserAccount.IsLoggedIn){
			ScrollViewPos = GUILayout.BeginScrollView(ScrollViewPos);

			DisplayItems();
			DisplayStones();

			GUILayout.EndScrollView();
		}

	}
	#endregion

	#region Items
	private void DisplayItems() {
		if (PresentIDs.Count < 0){
			return;
		}

		GUILayout.Label("Set item : ", GUILayout.MinWidth(0));
		GUILayout.BeginHorizontal();
		for (int i = 0; i < PresentIDs.Count; i ++){
			// Each even index closes the current row and opens a new one, which gives two toggles
			// per row; at index 0 this closes the empty row opened just above.
			if ((i % 2) == 0){
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
			}

			// The selected toggle returns true on every GUI pass, so the inner check reloads the
			// count only when another entry is picked or on the first pass; without it, edits to
			// CurrentItemCount would be overwritten.
			if (GUILayout.Toggle(CurrentItemType == i, PresentIDs[i].Key)){
				if (i != CurrentItemType || initialized == false){
					initialized = true;

					CurrentItemType = i;
					CurrentItemCount = WebModelData.GetInstance.UserInfos.GetItemCount(PresentIDs[CurrentItemType].Value);
				}
			}
		}

		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();

		GUILayout.Label("Num: " + CurrentItemCount, GUILayout.MinWidth(0));

		var obj = PresentIDs[CurrentItemType];
		GUILayout.Label(obj.Key.ToString());

		bool result = GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
		if (result){
			CurrentItemCount -= ItemStep;
			// Counts are clamped at zero below; the + button has no upper limit.
			if (CurrentItemCount < 0){
				CurrentItemCount = 0;
			}
		}

		// + button
		result = GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
		if (result){
			CurrentItemCount += ItemStep;
		}

		// set button
		result = GUILayout.Button("SET", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
		if (result){
			SetItem(PresentIDs[CurrentItemType].Value, CurrentItemCount);
		}
		GUILayout.EndHorizontal();
	}


	private void SetItem(Models.MasterData_Item.Items itemID, int count) {
		Hashtable data = new Hashtable();
		data.Add("id", (int)itemID);
		data.Add("num", count);

		DoAPICall("debug/item", data);
		// The local count is updated as soon as the request is pushed, without waiting for the
		// server result.
		WebModelData.GetInstance.UserInfos.SetItemCount(itemID, count);
	}
	#endregion
	#region Stone
	private void DisplayStones() {
		GUILayout.Label("Set stones : ", GUILayout.MinWidth(0));

		GUILayout.BeginHorizontal();
		for (int i = 0; i < WebModelData.GetInstance.MasterData.Stones.Stones.Count; i ++){
			if ((i % 2) == 0){
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
			}

			if (GUILayout.Toggle(CurrentStoneType == i, WebModelData.GetInstance.MasterData.Stones.Stones[i].name)){
				if (i != CurrentStoneType || stonesInitialized == false){
					stonesInitialized = true;

					CurrentStoneType = i;
					// The count is looked up by stone_id, while the selection stays a list
					// position.
					CurrentStoneCount = WebModelData.GetInstance.UserInfos.GetStoneCount(WebModelData.GetInstance.MasterData.Stones.Stones[i].stone_id);
				}
			}
		}

		GUILayout.EndHorizontal();

		// With an empty stone list, CurrentStoneType 0 fails this test and the edit row is
		// skipped.
		if (WebModelData.GetInstance.MasterData.Stones.Stones.Count > CurrentStoneType){
			GUILayout.BeginHorizontal();
			
			GUILayout.Label("Num: " + CurrentStoneCount, GUILayout.MinWidth(0));
			
			GUILayout.Label(WebModelData.GetInstance.MasterData.Stones.Stones[CurrentStoneType].name.ToString());
			
			bool result = GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
			if (result){
				CurrentStoneCount -= StoneStep;
				if (CurrentStoneCount < 0){
					CurrentStoneCount = 0;
				}
			}
			
			// + button
			result = GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
			if (result){
				CurrentStoneCount += StoneStep;
			}
			
			// set button
			result = GUILayout.Button("SET", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight));
			if (result){
				SetStone(WebModelData.GetInstance.MasterData.Stones.Stones[CurrentStoneType].stone_id, CurrentStoneCount);
			}
			
			GUILayout.EndHorizontal();
		}
	}

	private void SetStone(int stoneID, int count){
		Hashtable data = new Hashtable();
		data.Add("id", stoneID);
		data.Add("num", count);
		
		DoAPICall("debug/stone", data);
		WebModelData.GetInstance.UserInfos.SetStoneCount(stoneID, count);
	}
	#endregion

	#region API Process
	private int DoAPICall(string URL, Hashtable data = null) {
		// The icon stays open until OnApiResultEvent sees this request's ID come back.
		DialogManager.OpenDialog_LoadingIcon();

		int requestID = ApiManager.GetInstance.PushAPI(URL, data);
		CurrentRequestIDs.Add(requestID);

		return requestID;
	}

	private void OnApiResultEvent(int requestID, ApiConstants.RequestErrors code, Hashtable data) {
		// The error code is not checked, so the icon closes and the UI refreshes on failures too.
		if (CurrentRequestIDs.Contains(requestID)){
			CurrentRequestIDs.Remove(requestID);

			DialogManager.CloseDialog_LoadingIcon();
			MainUI_UserInfoController.Refresh();
		}
	}
	#endregion

	#region Update process
	protected override void OnUpdate () {
		// Mobile
		if (Input.touchCount == 1){
			Touch touch = Input.touches[0];
			// A one-finger drag scrolls the view by adding the touch's vertical movement to the
			// scroll position.
			if (touch.phase == TouchPhase.Moved){
				ScrollViewPos.y += touch.deltaPosition.y;
			}
		}
	}
	#endregion
}
