using System;
using Assets.Scripts.Helpers.Util;
using UniRx;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Payment
{
    /// <summary>
    /// Sells the no-ads product through Unity IAP. A paid purchase publishes PurchaseSuccess, which
    /// records the ownership, then raises PurchaseCompletedEvent; a failed one raises only
    /// PurchaseFailedEvent.
    /// </summary>
    public class PurchaseManager : IStoreListener
    {
        public const string NoAdsProductId = "pliq_credits_removeads";

        public static event Action<bool> PurchaseCompletedEvent;
        public static event Action<bool> PurchaseFailedEvent;

        private IStoreController _storeController;

        public PurchaseManager()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(NoAdsProductId, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyNonConsumable()
        {
            // Before the store is initialized there is nothing to buy, which counts as a failure.
            var product = _storeController == null ? null : _storeController.products.WithID(NoAdsProductId);
            if (product == null || !product.availableToPurchase)
            {
                PurchaseFailedEvent.SafeInvoke(false);
                return;
            }

            _storeController.InitiatePurchase(product);
        }

        /// <summary>
        /// Null while the store is not initialized, which callers treat as being offline.
        /// </summary>
        public string GetNoAdLocalizedPrice()
        {
            if (_storeController == null)
            {
                return null;
            }

            return _storeController.products.WithID(NoAdsProductId).metadata.localizedPriceString;
        }

        public void RestorePurchases()
        {
            // Google Play hands owned products back through ProcessPurchase when the store
            // initializes, so there is nothing to ask for here.
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Info, "RestorePurchases: owned products are restored at store initialization.", "PurchaseManager");
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Error, "Store initialization failed: " + error, "PurchaseManager");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (e.purchasedProduct.definition.id == NoAdsProductId)
            {
                MessageBroker.Default.Publish(new PurchaseSuccess());
                PurchaseCompletedEvent.SafeInvoke(true);
            }

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            CreaLogManager.Instance.Log(CreaLogManager.LogLevels.Warning, "Purchase of " + product.definition.id + " failed: " + failureReason, "PurchaseManager");
            PurchaseFailedEvent.SafeInvoke(false);
        }

        #endregion
    }
}
