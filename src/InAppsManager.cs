/*
 * Static wrapper over OpenIAB billing events. Init subscribes the handlers once and starts native
 * billing setup. A successful inventory event stores the inventory read by IsBillingAvailable and
 * GetProductDetails, then notifies CreditsUtil and the initialization callback. A purchase keeps
 * one pending callback, which the success or failure event invokes and clears. A success with no
 * pending callback goes to CreditsUtil.OnPaymentResult instead.
 */
using System;
using OnePF;
using UnityEngine;

using SelroVan.GameData;

// InApps API
public static class InAppsManager {

    /// <summary>
    /// Holds only one callback, so a new purchase overwrites a pending one after logging an error.
    /// </summary>
    private static Action<bool, Purchase, string> _purchaseCallback = null;
    /// <summary>
    /// Guards the event subscriptions so that repeated Init calls do not add duplicate handlers.
    /// </summary>
    private static bool _isInited = false;
    private static Inventory _inventory = null;
    /// <summary>
    /// Together with the in-progress flag below, this makes InitNativeManager start setup at most
    /// once at a time, and go straight to QueryInventory after a success.
    /// </summary>
    private static bool _nativeManagerInited = false;
    private static bool _nativeManagerInitInProgress = false;
    private static bool _queryInventoryInProgress = false;
    private static Action<string> _billingInitializationCallback; //if error -> callback(error); on success -> callback(null)

    public static void Init(Action<string> onBillingInitialization = null) {
        // Replaced on every call, even when already inited, so only the latest caller is notified.
        // It receives billing-not-supported errors and both inventory outcomes.
        _billingInitializationCallback = onBillingInitialization;
        if (!_isInited) {
            _isInited = true;
            OpenIABEventManager.billingSupportedEvent += BillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent += PurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
        }
        InitNativeManager();
    }

    private static void MapSku(string sku, string storeSku) {
    }

    /// <summary>
    /// Returns early while setup is pending. If setup has already finished, only the inventory step
    /// is repeated.
    /// </summary>
    private static void InitNativeManager() {
        if (_nativeManagerInitInProgress) {
            return;
        }

        if (_nativeManagerInited) {
            QueryInventory();
            return;
        }

        _nativeManagerInitInProgress = true;
        var options = new Options();
        options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
        OpenIAB.init(options);
    }

    /// <summary>
    /// Becomes true once an inventory has been stored, and nothing here sets it back to null.
    /// </summary>
    public static bool IsBillingAvailable() {
        return _inventory != null;
    }

    /// <summary>
    /// Looks the product up by its enum name, so each Product member name must match a store SKU.
    /// Returns null before an inventory exists.
    /// </summary>
    public static SkuDetails GetProductDetails(SelroVan.GameData.InappData.Product product) {
        if (_inventory == null) {
            return null;
        }
        return _inventory.GetSkuDetails(product.ToString());
    }

    public static void PurchaseProduct(SelroVan.GameData.InappData.Product product, Action<bool, Purchase, string> callback) {
        // An unfinished purchase is only logged, not blocked, and its callback is overwritten so
        // it will not be called.
        if (_purchaseCallback != null) {
            Log.Error("Previous purchase is not finished");
        }
        _purchaseCallback = callback;
        // The enum name is used as the SKU, with an empty string as the second argument.
        OpenIAB.purchaseProduct(product.ToString(), string.Empty);
    }

    public static void PurchaseProduct(string storeSku, Action<bool, Purchase, string> callback) {
        if (_purchaseCallback != null) {
            Log.Error("Previous purchase is not finished");
        }
        _purchaseCallback = callback;
        MapSku(storeSku, storeSku);
        OpenIAB.purchaseProduct(storeSku, string.Empty);
    }

    #region Callbacks

    /// <summary>
    /// Marks native setup as finished, so a later Init skips straight to QueryInventory.
    /// </summary>
    private static void BillingSupportedEvent() {
        _nativeManagerInitInProgress = false;
        _nativeManagerInited = true;
        QueryInventory();
	}

    /// <summary>
    /// Sets the in-progress flag that the inventory events clear. A second call while the flag is
    /// set returns immediately.
    /// </summary>
    private static void QueryInventory() {
        if (_queryInventoryInProgress) {
            return;
        }
        _queryInventoryInProgress = true;
    }

    /// <summary>
    /// Clears the in-progress flag so a later Init can retry setup, then passes the error to the
    /// initialization callback.
    /// </summary>
    private static void BillingNotSupportedEvent(string error) {
        _nativeManagerInitInProgress = false;
        if (_billingInitializationCallback != null) {
            _billingInitializationCallback.Invoke(error);
        }
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    /// <summary>
    /// Stores the inventory, informs CreditsUtil, and reports success to the initialization
    /// callback as a null error.
    /// </summary>
    private static void QueryInventorySucceededEvent(Inventory inventory) {
        _queryInventoryInProgress = false;
        Debug.Log("queryInventorySucceededEvent: " + inventory);
        _inventory = inventory;
        CreditsUtil.InappsInitialized();
        if (_billingInitializationCallback != null) {
            _billingInitializationCallback.Invoke(null);
        }
    }

    private static void QueryInventoryFailedEvent(string error) {
        _queryInventoryInProgress = false;
        if (_billingInitializationCallback != null) {
            _billingInitializationCallback.Invoke(error);
        }
        Debug.Log("queryInventoryFailedEvent: " + error);
    }

    private static void PurchaseSucceededEvent(Purchase purchase) {
        Debug.Log("purchaseSucceededEvent: " + purchase);

        // With no pending callback the purchase goes to CreditsUtil. Otherwise the callback
        // receives it and is cleared, so the next purchase logs no error.
        if (_purchaseCallback == null) {
            CreditsUtil.OnPaymentResult(purchase);
        } else {
            _purchaseCallback.Invoke(true, purchase, null);
            _purchaseCallback = null;
        }
    }

    /// <summary>
    /// Passes false, no purchase and the error text to the pending callback, then clears it in
    /// either case.
    /// </summary>
    private static void PurchaseFailedEvent(int errorCode, string error) {
        Debug.Log(string.Format("purchaseFailedEvent: {0}, {1}", errorCode, error));
        if (_purchaseCallback != null) {
            _purchaseCallback.Invoke(false, null, error);
        }
        _purchaseCallback = null;
    }

    private static void ConsumePurchaseSucceededEvent(Purchase purchase) {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    private static void ConsumePurchaseFailedEvent(string error) {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

    /// <summary>
    /// Asks the store to consume the purchase. The outcome appears only as a log line from the
    /// consume events.
    /// </summary>
    public static void PurchaseProcessed(Purchase purchase) {
        OpenIAB.consumeProduct(purchase);
    }

    #endregion

}
