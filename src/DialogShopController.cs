using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The orb shop: the orb packs of the master (PurchaseItems), bought from the platform's store
/// through StoreListener. The store asks for the birthday once, before the first opening. A paid
/// purchase is sent to the server (shop/purchase) for its orbs, then confirmed to the store; a
/// purchase the store refuses gets the store's notice. OnShopActionFinished is raised after each
/// purchase, paid or not, and when the shop closes.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class DialogShopController : ADialog
{
	public Text OrbCount;
	public UIPurchaseItemEntry EntryPrefab;
	public Transform EntryHolder;

	public event Action OnShopActionFinished;

	/// <summary>
	/// One for the whole run, as the store it initialises is: a shop made again after a game
	/// reset still hears of its purchases.
	/// </summary>
	private static StoreListener store;

	public StoreListener Store
	{
		get { return store; }
	}

	private APIGenericController APIController;
	private PoolSystem<UIPurchaseItemEntry> entryPool = new PoolSystem<UIPurchaseItemEntry>();
	private Product sendingProduct;

	protected override void Awake()
	{
		base.Awake();
		APIController = GetComponent<APIGenericController>();
		if (store == null)
		{
			store = new StoreListener();
		}
		store.OnProcessPurchase += OnProcessPurchase;
	}

	protected override void OnDestroy()
	{
		if (store != null)
		{
			store.OnProcessPurchase -= OnProcessPurchase;
		}
		base.OnDestroy();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		APIController.OnReceivedApiResult += OnApiResult;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (APIController != null)
		{
			APIController.OnReceivedApiResult -= OnApiResult;
		}
	}

	public bool IsInProcess
	{
		get { return Store.IsPurchasing || sendingProduct != null; }
	}

	public override void Open()
	{
		if (string.IsNullOrEmpty(PlayerPrefsHelper.GetBirthday()))
		{
			DialogManager.OpenDialog_AgeConfirmation(Open, null);
			return;
		}
		List<MasterData_PurchaseItem> products = MonoSingleton<WebModelData>.GetInstance.MasterData.PurchaseItems.PurchaseItems;
		if (!Store.IsInitialized() && !Store.IsInitializing)
		{
			Store.InitializePurchasing(products.ConvertAll(p => (IPurchasableItemModel)p));
		}
		entryPool.GeneratePoolFromPrefab(EntryPrefab, products.Count, EntryHolder);
		entryPool.DeactivateAll();
		foreach (MasterData_PurchaseItem product in products)
		{
			UIPurchaseItemEntry entry = entryPool.Get();
			entry.Initialize(product);
			entry.OnTapEntry -= OnTap_Entry;
			entry.OnTapEntry += OnTap_Entry;
			entry.gameObject.SetActive(true);
		}
		RefreshValues();
		base.Open();
	}

	public override void Close()
	{
		base.Close();
		ActionFinished();
	}

	public void OnTap_Close()
	{
		if (!IsInProcess)
		{
			Close();
		}
	}

	public override void OnEscape()
	{
		OnTap_Close();
	}

	private void OnTap_Entry(UIEntry<MasterData_PurchaseItem> entry)
	{
		Buy(entry.Model.product_id);
	}

	/// <summary>
	/// Buys the pack from the store; ignored while a purchase is in progress.
	/// </summary>
	public void Buy(string productID)
	{
		if (!IsInProcess)
		{
			StartCoroutine(Buy_IE(productID));
		}
	}

	private IEnumerator Buy_IE(string productID)
	{
		Store.BuyProductID(productID);
		while (IsInProcess)
		{
			yield return null;
		}
		RefreshValues();
		ActionFinished();
	}

	/// <summary>
	/// The store says it is paid: the server gives the orbs before the purchase is confirmed.
	/// </summary>
	private void OnProcessPurchase(PurchaseEventArgs args)
	{
		sendingProduct = args.purchasedProduct;
		var data = new Hashtable();
		data.Add("product_id", sendingProduct.definition.id);
		data.Add("transaction_id", sendingProduct.transactionID);
		APIController.LaunchRequest("shop/purchase", data);
	}

	private void OnApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		Product product = sendingProduct;
		sendingProduct = null;
		if (errorCode != ApiConstants.RequestErrors.OK)
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_REQUEST_REFUSED"));
			return;
		}
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);
		Store.ConfirmPurchase(product);
		MasterData_PurchaseItem item = MonoSingleton<WebModelData>.GetInstance.MasterData.PurchaseItems.GetPurchaseItemForProductID(product.definition.id);
		PlayerPrefsHelper.AddMonthlyExpenses(item.price);
		MainUI_UserInfoController.Refresh();
		DialogManager.OpenDialog_OK(string.Format(Localization.Get("Shop_Purchase_Success"), item.name));
	}

	private void RefreshValues()
	{
		OrbCount.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalPurchaseItemCount().ToString();
	}

	private void ActionFinished()
	{
		if (OnShopActionFinished != null)
		{
			OnShopActionFinished();
		}
	}
}
