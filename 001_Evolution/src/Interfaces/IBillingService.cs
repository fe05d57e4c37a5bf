/*
 * In-app purchase contract: buy a product by identifier and read product info. Each result comes
 * back through a callback, not a return value.
 */
using System;
using UnityEngine;

namespace Evolution.Interfaces
{
    public interface IBillingService
    {
        void BuyProduct(string identifier, Action<PurchaseResult> onProductPurchase);
        void GetAllProducts(Action<ProductInfo[]> onProductsReceived);
        void GetProductInfo(string identifier, Action<ProductInfo> onProductInfoReceived);
    }

    public struct ProductInfo
    {
        public string Id;
        public string Title;
        public string Description;
        public string Price;
    }

    /// <summary>
    /// The outcome passed to BuyProduct's callback: Success or Fail, or a purchase already in
    /// progress, an unknown identifier, or uninitialised IAP.
    /// </summary>
    public enum PurchaseResult
    {
        Success,
        Fail,
        OtherPurchaseInProgress,
        PurchaseInProgress,
        IdentifierNotFound,
        IAPNotInitialised
    }
}
