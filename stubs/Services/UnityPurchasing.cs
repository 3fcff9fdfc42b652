// Stand-in for the Unity IAP billing service (UnityEngine.Purchasing). It answers unpaid: it
// initialises and knows the products it is given, reports no price, and fails every purchase,
// unless a test's own call to PayForTests or SetPriceForTests says otherwise.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public sealed class ProductDefinition
    {
        public string id { get; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public sealed class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
    }

    public sealed class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here; the real store gives false for products it does not offer.
        /// </summary>
        public bool availableToPurchase => true;
        internal Product(string id) { definition = new ProductDefinition(id); }
    }

    public sealed class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public sealed class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public sealed class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static bool pays;
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        /// <summary>For tests only: whether the store takes the next purchases as paid.</summary>
        public static void PayForTests(bool paid) => pays = paid;

        /// <summary>For tests only: the price the store reports for a product.</summary>
        public static void SetPriceForTests(string productId, string price) => prices[productId] = price;

        sealed class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                // The purchase is answered before InitiatePurchase returns, and the
                // ProcessPurchase result is dropped, so Pending acts as Complete; the real store
                // hands a pending purchase back later.
                if (pays) listener.ProcessPurchase(new PurchaseEventArgs(product));
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (string id in builder.ids)
            {
                Product p = new Product(id);
                if (prices.TryGetValue(id, out string price)) p.metadata.localizedPriceString = price;
                store.products.all.Add(p);
            }
            // OnInitialized is called before Initialize returns, and OnInitializeFailed never is;
            // the real service answers later and can fail.
            listener.OnInitialized(store, store);
        }
    }
}
