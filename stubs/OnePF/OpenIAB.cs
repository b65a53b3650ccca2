// Stand-in for the OpenIAB in-app billing plugin (OnePF): not OpenIAB itself. No store is reachable, so billing
// answers unpaid: init reports billing not supported, every purchase fails, nothing is ever owned.
// The answers come on the next frame of the engine stand-in.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_ONLY_KNOWN }
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
    }

    public class SkuDetails
    {
        public string Sku { get; set; }
        public string Price { get; set; }
        public string PriceValue { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class Purchase
    {
        public string Sku { get; set; }
        public string Receipt { get; set; }
        public string Signature { get; set; }
    }

    public class Inventory
    {
        readonly Dictionary<string, SkuDetails> _details = new Dictionary<string, SkuDetails>();
        public SkuDetails GetSkuDetails(string sku) { return _details.TryGetValue(sku, out SkuDetails d) ? d : null; }
    }

    /// <summary>The plugin's answers; raised on the frame after the OpenIAB call that causes them, as a store answers later.</summary>
    public static class OpenIABEventManager
    {
        static readonly List<Action> s_Pending = new List<Action>();
        static OpenIABEventManager() { UnityEngine.Engine.FrameHooks += Deliver; }
        static void Later(Action answer) { lock (s_Pending) s_Pending.Add(answer); }
        static void Deliver()
        {
            Action[] answers;
            lock (s_Pending) { answers = s_Pending.ToArray(); s_Pending.Clear(); }
            foreach (Action answer in answers) answer();
        }

        public static event Action<string> billingNotSupportedEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        // never raised here: no store answers paid
        public static event Action billingSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;

        internal static void BillingNotSupported(string error) { Later(() => billingNotSupportedEvent?.Invoke(error)); }
        internal static void PurchaseFailed(int code, string error) { Later(() => purchaseFailedEvent?.Invoke(code, error)); }
        internal static void ConsumeFailed(string error) { Later(() => consumePurchaseFailedEvent?.Invoke(error)); }
    }

    public static class OpenIAB
    {
        /// <summary>Store response code for "billing unavailable".</summary>
        public const int BILLING_UNAVAILABLE = 3;
        const string NoStore = "Billing is not available: no store on this machine";

        public static void init(Options options)
        {
            OpenIABEventManager.BillingNotSupported(NoStore);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            OpenIABEventManager.PurchaseFailed(BILLING_UNAVAILABLE, NoStore + " (" + sku + ")");
        }

        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.ConsumeFailed("Nothing to consume: " + purchase?.Sku + " was not bought");
        }
    }
}
