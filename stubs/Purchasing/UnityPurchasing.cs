// Stand-in for Unity IAP (UnityEngine.Purchasing, billing service): the store initializes at once with the
// configured products (price "$0.99"); a purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a
// test sets UnityPurchasing.TestPaid, then ProcessPurchase runs. Callbacks run at once, inside the call.
// State (switch included) is dropped when the engine is reset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => _instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here, unlike Unity IAP, which uses them to choose the store to
        /// bill through.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// The product type is dropped here, unlike Unity IAP, whose ProductDefinition keeps it as
        /// its type property.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = id; }

        public string id { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Fixed at true here, unlike Unity IAP, where it follows what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products) { _products = products; }

        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class UnityPurchasing
    {
        private const string Price = "$0.99";

        private static GameObject _session;
        private static bool _testPaid;

        // Test-only: purchases are paid while this is set.
        public static bool TestPaid
        {
            get { Sync(); return _testPaid; }
            set { Sync(); _testPaid = value; }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Sync();
            var products = builder.Products.Select(d => new Product(d, new ProductMetadata(Price))).ToList();
            listener.OnInitialized(new Store(listener, new ProductCollection(products)), new Extensions());
        }

        private static void Sync()
        {
            if (_session != null) return;
            if (!ReferenceEquals(_session, null))
            {
                _testPaid = false;
            }
            _session = new GameObject("[UnityPurchasing]");
            Object.DontDestroyOnLoad(_session);
        }

        private sealed class Store : IStoreController
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                var paid = TestPaid;
                // The result ProcessPurchase returns is ignored here, so a Pending answer is never
                // held for later confirmation as Unity IAP holds it.
                if (paid)
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                else
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        private sealed class Extensions : IExtensionProvider { }
    }
}
