// Stand-in for the Prime31 StoreKit plugin (iOS App Store): a store where nothing has been paid.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class StoreKitProduct
    {
        public string productIdentifier;
        public string title;
        public string description;
        public string formattedPrice;
    }

    public class StoreKitTransaction
    {
        public string productIdentifier;
        public int quantity;
    }

    public class StoreKitDownload
    {
    }

    public class StoreKitManager : StoreReports<StoreKitManager>
    {
        public static event Action<StoreKitTransaction> productPurchaseAwaitingConfirmationEvent;
        public static event Action<StoreKitTransaction> purchaseSuccessfulEvent;
        public static event Action<string> purchaseCancelledEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<string> receiptValidationFailedEvent;
        public static event Action<string> receiptValidationRawResponseReceivedEvent;
        public static event Action receiptValidationSuccessfulEvent;
        public static event Action<List<StoreKitProduct>> productListReceivedEvent;
        public static event Action<string> productListRequestFailedEvent;
        public static event Action<string> restoreTransactionsFailedEvent;
        public static event Action restoreTransactionsFinishedEvent;
        public static event Action<List<StoreKitDownload>> paymentQueueUpdatedDownloadsEvent;

        internal static void ProductListReceived(List<StoreKitProduct> products) { productListReceivedEvent?.Invoke(products); }
        internal static void PurchaseCancelled(string error) { purchaseCancelledEvent?.Invoke(error); }
        internal static void PurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
        internal static void RestoreTransactionsFinished() { restoreTransactionsFinishedEvent?.Invoke(); }
    }

    public static class StoreKitBinding
    {
        // The store lists every SKU it is asked for under its own name, with no price or description set up.
        public static void requestProductData(string[] productIdentifiers)
        {
            var products = new List<StoreKitProduct>();
            foreach (var sku in productIdentifiers ?? new string[0])
                products.Add(new StoreKitProduct { productIdentifier = sku, title = sku, description = "", formattedPrice = "" });
            StoreKitManager.Report(() => StoreKitManager.ProductListReceived(products));
        }

        // No payment is ever made: a known SKU ends cancelled, an empty one fails.
        public static void purchaseProduct(string productIdentifier, int quantity)
        {
            // The quantity is ignored, since no payment sheet is ever shown.
            if (string.IsNullOrEmpty(productIdentifier))
                StoreKitManager.Report(() => StoreKitManager.PurchaseFailed("Invalid product identifier"));
            else
                StoreKitManager.Report(() => StoreKitManager.PurchaseCancelled("Payment cancelled: " + productIdentifier + " was not paid"));
        }

        public static void restoreCompletedTransactions()
        {
            // Restoring finishes at once with nothing restored, whereas StoreKit first reports the
            // account's earlier purchases.
            StoreKitManager.Report(StoreKitManager.RestoreTransactionsFinished);
        }

        public static List<StoreKitTransaction> getAllSavedTransactions()
        {
            // Always empty here, unlike Prime31, which returns the transactions saved on the
            // device.
            return new List<StoreKitTransaction>();
        }
    }
}
