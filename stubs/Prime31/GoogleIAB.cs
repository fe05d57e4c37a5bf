// Stand-in for the Prime31 Google IAB plugin (Google Play billing): a store where nothing has been paid.
using System;
using System.Collections.Generic;

namespace Prime31
{
    // Google Play billing response codes.
    public enum BillingResponse
    {
        UserCancelled = 1,
        ItemUnavailable = 4,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string description;
        public string price;
    }

    public class GooglePurchase
    {
        public string productId;
    }

    public class GoogleIABManager : StoreReports<GoogleIABManager>
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void PurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
        internal static void ConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    public static class GoogleIABBase
    {
        public static void init(string publicKey)
        {
            // The public key is ignored and billing is always reported supported, whereas
            // Prime31's plugin uses the key to verify purchases and raises
            // billingNotSupportedEvent where Google Play billing is missing.
            GoogleIABManager.Report(GoogleIABManager.BillingSupported);
        }

        // Nothing is owned; every SKU asked for is listed under its own name, with no price or description set up.
        public static void queryInventory(string[] skus)
        {
            var skuInfos = new List<GoogleSkuInfo>();
            foreach (var sku in skus ?? new string[0])
                skuInfos.Add(new GoogleSkuInfo { productId = sku, title = sku, description = "", price = "" });
            GoogleIABManager.Report(() => GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), skuInfos));
        }

        // No payment is ever made: the purchase flow ends with the user's cancel, or the item is unavailable.
        public static void purchaseProduct(string sku)
        {
            string error = string.IsNullOrEmpty(sku) ? Failure(BillingResponse.ItemUnavailable, "Item unavailable") : Failure(BillingResponse.UserCancelled, "User cancelled: " + sku + " was not paid");
            GoogleIABManager.Report(() => GoogleIABManager.PurchaseFailed(error));
        }

        public static void consumeProduct(string sku)
        {
            // Consuming always fails as not owned, since no purchase is ever recorded; Google Play
            // consumes an owned item and reports success.
            string error = Failure(BillingResponse.ItemNotOwned, "Item not owned: " + sku);
            GoogleIABManager.Report(() => GoogleIABManager.ConsumePurchaseFailed(error));
        }

        private static string Failure(BillingResponse response, string result)
        {
            return new Dictionary<string, object> { { "response", (int)response }, { "result", result } }.toJson();
        }
    }
}
