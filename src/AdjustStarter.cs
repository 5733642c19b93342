/*
 * Starts the Adjust SDK when the singleton wakes, building its config from the settings on the
 * assigned Adjust component. It then reports tutorial completion and store purchases as Adjust
 * events.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class AdjustStarter : SimpleSingleton<AdjustStarter>
{
    private const string event_EndTutorial = "ADJUST_EVENT_TOKEN_END_TUTORIAL";
    private const string event_Purchase = "ADJUST_EVENT_TOKEN_PURCHASE";

    public com.adjust.sdk.Adjust AdjustObj;
    protected override void Awake()
    {
        base.Awake();
        // Create an AdjustConfig instance.
        com.adjust.sdk.AdjustEnvironment environmentType = (VersionHolder.EnvType == GameConfig.EnvTypes.Production) ? 
                                        com.adjust.sdk.AdjustEnvironment.Production : 
                                        com.adjust.sdk.AdjustEnvironment.Sandbox;
        com.adjust.sdk.AdjustConfig config = 
                new com.adjust.sdk.AdjustConfig(
                        AdjustObj.appToken, 
                        environmentType,
                        AdjustObj.logLevel == com.adjust.sdk.AdjustLogLevel.Suppress);

        config.setLogLevel(AdjustObj.logLevel);
        config.setSendInBackground(AdjustObj.sendInBackground);
        config.setEventBufferingEnabled(AdjustObj.eventBuffering);
        config.setLaunchDeferredDeeplink(AdjustObj.launchDeferredDeeplink);
        com.adjust.sdk.Adjust.start(config);
    }

    public void SendEndTutorialEvent()
    {
        com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent (event_EndTutorial);
        com.adjust.sdk.Adjust.trackEvent(adjustEvent);
    }

    public void SendStoreEvent(Product product)
    {
        // A null product sends nothing.
        if (product != null)
        {
            // The decimal store price becomes a double for setRevenue, so 4.99 in a store using
            // USD is sent as 4.99 with the code USD.
            double price = decimal.ToDouble (product.metadata.localizedPrice);
            string currencyCode = product.metadata.isoCurrencyCode;
            
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent (event_Purchase);
            adjustEvent.setRevenue(price, currencyCode);
            
            // The transaction ID is attached only when present, which lets Adjust recognise
            // duplicate purchases.
            if (!string.IsNullOrEmpty (product.transactionID))
                adjustEvent.setTransactionId (product.transactionID);
  
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }
    }
} //AdjustStarter
