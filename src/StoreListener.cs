using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using MiniJSON;
using Models;

/// <summary>
/// 全てをセットする
/// </summary>
public class StoreListener : IStoreListener
{
    /// <summary>
    /// Static, so initialization is shared by every StoreListener instance; a second instance sees
    /// the store as already initialized.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public bool IsInitializing
    {
        get;
        private set;
    }
    public bool IsPurchasing
    {
        get;
        private set;
    }
    public Product[] Products
    {
        get
        {
            if (IsInitialized())
                return m_StoreController.products.all;
            else
                return null;
        }
    }

    public void InitializePurchasing(List<IPurchasableItemModel> newPurchaseProducts)
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
            return;
                
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        var productDefinitions = new List<ProductDefinition>();
        // Every product is registered as consumable, so it can be bought again after each
        // confirmation.
        for (int i = 0; i < newPurchaseProducts.Count; i++)
        {
            // Add a product to sell / restore by way of its identifier.
            var newProductDefinition = new ProductDefinition(
                                        newPurchaseProducts[i].product_id , ProductType.Consumable);
            productDefinitions.Add(newProductDefinition);
        }
        builder.AddProducts(productDefinitions);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        IsInitializing = true;
        // The result arrives later in OnInitialized or OnInitializeFailed; IsInitializing stays
        // true until then.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //
    // --- IStoreListener
    //
    
    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // Set only when a purchase starts; an unknown or unavailable product returns
                // silently with no callback.
                IsPurchasing = true;
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // RestoreTransactions は App Store で未処理の決裁を回復をさせる関数です。
            // ExtrAssets にあるサンプルコードから考えて購入を行っていないと完了されないようです。
            apple.RestoreTransactions((bool result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
            });
        }
    }
    
    // Called once the initialization process is complete
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        IsInitializing = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        switch (error)
        {
            // Failure reasons not listed here show no dialog but still end initialization.
            case InitializationFailureReason.PurchasingUnavailable:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PURCHASING_UNAVAILABLE"), null);
                break;
            case InitializationFailureReason.NoProductsAvailable:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_NO_PRODUCTS"), null);
                break;
            case InitializationFailureReason.AppNotKnown:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_UNKNOWN_APP"), null);
                break;
        }

        IsInitializing = false;
    }
    
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Pending tells the store the purchase is not complete until ConfirmPurchase is called, so
        // an unconfirmed purchase is delivered again on a later launch.
        IsPurchasing = false;

        // Subscribers must grant the item and then call ConfirmPurchase; with no subscriber the
        // purchase stays pending.
        if (OnProcessPurchase != null)
            OnProcessPurchase(args);

        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        bool isLogError = true;
        switch (failureReason)
        {
            case PurchaseFailureReason.ExistingPurchasePending:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_EXISTING_PURCHASE_PENDING"), null);
                break;
            case PurchaseFailureReason.PaymentDeclined:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PAYMENT_DECLINED"), null);
                break;
            case PurchaseFailureReason.ProductUnavailable:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PRODUCT_UNAVAILABLE"), null);
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PURCHASING_UNAVAILABLE"), null);
                break;
            case PurchaseFailureReason.SignatureInvalid:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_SIGNATURE_INVALID"), null);
                break;
            case PurchaseFailureReason.Unknown:
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_UNKNOWN"), null);
                break;
            case PurchaseFailureReason.UserCancelled:
                // A user cancel shows no dialog and is not logged as an error.
                isLogError = false;
                break;
        }

        string message = string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason);

        if (isLogError)
            Debug.LogError(message);

        IsPurchasing = false;        
    }
    
    public void ConfirmPurchase(Product product)
    {
        // Needs an initialized store; a null product is ignored.
        if (product != null)
            m_StoreController.ConfirmPendingPurchase(product);
    }

    public event Action<PurchaseEventArgs> OnProcessPurchase = null;
}
