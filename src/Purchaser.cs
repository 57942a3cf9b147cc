/*
 * Wraps Unity IAP for two non-consumable products. Start keeps one persistent instance and begins
 * initialization; OnInitialized stores the controller and extension provider in static fields, and
 * buy and restore calls proceed only once both are set. Completed purchases reach ProcessPurchase,
 * which records ownership in Settings under a prefixed key and forwards the product ID to a
 * PurchaseListener found by name. Receipts seen at initialization also update that record, and
 * IsProductBought reads it back.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;


public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Prefix for ownership keys in settings; a product ID "abc" is stored under "market_abc".
    /// </summary>
    private const string PurchaseKeyPrefix = "market_";

    private static Settings settings = new Settings();
    private static Purchaser instance;

    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    private void Start()
    {
        // The first Purchaser to start becomes the instance; a later one destroys its own
        // GameObject, though Destroy is deferred, so the rest of Start still runs for it.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        // Initialize if not yet initialized
        if (storeController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() 
    {
        // Already initialized
        if (IsInitialized())
        {
            return;
        }

        Debug.Log("[BUY] Initializing Purchaser...");
        // The builder collects product definitions; UnityPurchasing.Initialize then reports back
        // asynchronously through OnInitialized or OnInitializeFailed, so buying is refused until
        // that callback arrives.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        RegisterRoofsAndWallsWorldProduct(builder);
        RegisterRemoveAdsProduct(builder);

        // Initialize with listener
        UnityPurchasing.Initialize(this, builder);
    }

    private void RegisterRoofsAndWallsWorldProduct(ConfigurationBuilder builder)
    {
        Debug.Log($"[BUY] Registering product: {Products.WorldRoofsAndWalls}");
        // NonConsumable products are owned once and carry a store receipt, which
        // FillProductsLocalInfo reads at initialization.
        builder.AddProduct(Products.WorldRoofsAndWalls, ProductType.NonConsumable);
    }
    
    private void RegisterRemoveAdsProduct(ConfigurationBuilder builder)
    {
        Debug.Log($"[BUY] Registering product: {Products.RemoveAds}");
        builder.AddProduct(Products.RemoveAds, ProductType.NonConsumable);
    }

    /// <summary>
    /// Both fields are assigned together in OnInitialized, so checking both guards every store call
    /// in this class.
    /// </summary>
    private bool IsInitialized() { return storeController != null && storeExtensionProvider != null;  }

    public void BuyRoofsAndWallsWorld()
    {
        BuyProduct(Products.WorldRoofsAndWalls);
    }
    
    public void BuyRemoveAds()
    {
        BuyProduct(Products.RemoveAds);
    }

    /// <summary>
    /// Three outcomes: not initialized, product unknown or unavailable, or a started purchase; only
    /// the last calls InitiatePurchase, whose result arrives later in ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    private void BuyProduct(String productId)
    {
        // Buy product with certain ID.
        if (IsInitialized())
        {
            Product product = storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log($"[BUY] Buy product ID: '{product.definition.id}'");
                AnalyticsManager.PurchaserBuy(productId);
                storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("[BUY] Buy product failed. Not purchasing product, either is not found or is not available for purchase");
                AnalyticsManager.PurchaserBuyFailed(productId, "Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("[BUY] Buy product failed. Not initialized.");
            AnalyticsManager.PurchaserBuyFailed(productId, "Purchaser not initialized");
        }
    }

    /// <summary>
    /// Restoring is attempted only on iPhone and macOS players; other platforms get an unsupported
    /// message. Restored products come back through ProcessPurchase, as the callback's log text
    /// points out.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("[BUY] Restoring purchases failed. Not initialized.");
            AnalyticsManager.PurchaserRestoreResult("Not initialized");
            return;
        }

        // iOS and OSX restoration
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("[BUY] Restoring purchases...");
            AnalyticsManager.PurchaserRestoreResult("Restoring started");
            // Fetch the Apple store-specific subsystem.
            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin restoration process.
            apple.RestoreTransactions((result) => {
                Debug.Log($"[BUY] Restoring purchases: {result}. If no further messages, no purchases available to restore.");
                AnalyticsManager.PurchaserRestoreResult($"Result: {result}");
            });
        }
        else
        {
            Debug.Log($"[BUY] Restoring purchases failed. Not supported on this platform:{Application.platform}");
            AnalyticsManager.PurchaserRestoreResult($"Platform not supported: {Application.platform}");
        }
    }

    //
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("[BUY] Initialization OK");
        AnalyticsManager.PurchaserInitSuccess();

        // Overall Purchasing system, configured with products for this application.
        // Store specific subsystem, for accessing device-specific store features.
        storeController = controller;
        storeExtensionProvider = extensions;

        // Runs after both fields are set, so IsInitialized already returns true while the products
        // are logged and marked.
        FillProductsLocalInfo(controller.products.all);
    }
    
    /// <summary>
    /// Each product's flag is written with hasReceipt, so a stored true becomes false if the store
    /// reports no receipt at startup, and a receipt sets it true even without a new
    /// ProcessPurchase.
    /// </summary>
    private void FillProductsLocalInfo(Product[] products)
    {
        Debug.Log("[BUY] List of available products:");
        foreach (var product in products)
        {
            var title = product.metadata.localizedTitle;
            var id = product.definition.id;
            var price = product.metadata.localizedPriceString;
            var hasReceipt = product.hasReceipt;
            Debug.Log($"[BUY] Title: {title}, ID: {id}, Price: {price}, Has Receipt: {hasReceipt}");
            MarkProductBought(id, hasReceipt);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("[BUY] Initialization failed: " + error);
        AnalyticsManager.PurchaserInitFailed(error.ToString());
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Called when a purchase completes.
        // May be called more than once for a given product.
        var purchasedId = args.purchasedProduct.definition.id;
        Debug.Log($"[BUY] Purchase OK. Product ID: '{purchasedId}'");
        AnalyticsManager.PurchaserBuySuccess(purchasedId);
        // Writing true again is idempotent, so repeated calls for the same product leave the same
        // setting, though the listener is notified each time. Returning Complete tells Unity IAP
        // the purchase is finished and need not be delivered again.
        MarkProductBought(purchasedId, true);
        NotifyPurchaseListenerIfAny(purchasedId);
        return PurchaseProcessingResult.Complete;
    }

    private void NotifyPurchaseListenerIfAny(string productId)
    {
        // If no object has the listener name or it lacks a PurchaseListener, the notification is
        // skipped, with only FindByName's log to show it.
        GameObject purchaserListenerGameObject = Objects.FindByName(Objects.Purchaser.Listener);
        if (purchaserListenerGameObject != null && purchaserListenerGameObject.GetComponent<PurchaseListener>() != null)
        {
            PurchaseListener listener = purchaserListenerGameObject.GetComponent<PurchaseListener>();
            listener.OnComplete(productId);
        }
    }
    
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // A failed purchase is only logged and reported; the stored ownership flag is left
        // unchanged.
        Debug.Log($"[BUY] Purchase failed. Product ID: '{product.definition.id}', reason: {reason}");
        AnalyticsManager.PurchaserBuyFailed(product.definition.id, reason.ToString());
    }

    //
    // --- Store
    //

    private static void MarkProductBought(string productId, bool bought)
    {
        // Example: productId "abc" with bought true writes true under "market_abc".
        var key = PurchaseKeyPrefix + productId;
        settings.WriteBool(key, bought);
        Debug.Log("[BUY] Marking product bought. Settings key = " + key + ", value = " + bought);
    }

    public static bool IsProductBought(string productId)
    {
        var key = PurchaseKeyPrefix + productId;
        // The false passed here is the default for a key with no stored value, so a product never
        // marked counts as not bought.
        return settings.ReadBool(key, false);
    }
}
