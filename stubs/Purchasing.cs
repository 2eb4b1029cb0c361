// Stand-in for Unity IAP (UnityEngine.Purchasing), the app store's billing. Products and prices
// come from Resources/IAPProductCatalog.json. Every purchase is refused as unpaid, unless a
// test's own call has set PayForTests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, PaymentDeclined, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IMicrosoftExtensions
    {
        void RestoreTransactions();
    }

    public class StoreID
    {
        public string store;
        public string id;
    }

    public class ProductCatalogItem
    {
        [JsonInclude] public string id;
        [JsonInclude] public string price;
        [JsonInclude, JsonConverter(typeof(JsonStringEnumConverter))] public ProductType type;
        public ICollection<StoreID> allStoreIDs = new List<StoreID>();
    }

    public class ProductCatalog
    {
        [JsonInclude] public List<ProductCatalogItem> products = new List<ProductCatalogItem>();
        public ICollection<ProductCatalogItem> allProducts { get { return products; } }

        private static ProductCatalog s_Default;

        /// <summary>Read once: the store reads it again for the prices after the scripts have.</summary>
        public static ProductCatalog LoadDefaultCatalog()
        {
            if (s_Default == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", "IAPProductCatalog.json");
                s_Default = JsonSerializer.Deserialize<ProductCatalog>(File.ReadAllText(file));
            }
            return s_Default;
        }
    }

    public class IDs
    {
        /// <summary>
        /// The store-specific IDs are dropped here, while Unity's IDs keeps them for AddProduct to
        /// map onto each store.
        /// </summary>
        public void Add(string id, params string[] stores) { }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> m_Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// storeIDs is ignored here, so each product is known only by its generic ID.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
        {
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// This is always true here, whatever the catalog holds, while Unity reports what the store
        /// says.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        internal List<Product> m_All = new List<Product>();
        public Product WithID(string id) { return m_All.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Only a test sets this: then the store takes payment instead of refusing.</summary>
        public static bool PayForTests;

        /// <summary>
        /// OnInitialized is called before Initialize returns here, and OnInitializeFailed is never
        /// called; Unity initializes asynchronously and may report failure.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Dictionary<string, string> prices = new Dictionary<string, string>();
            foreach (ProductCatalogItem item in ProductCatalog.LoadDefaultCatalog().products)
            {
                prices[item.id] = item.price;
            }
            StoreController controller = new StoreController(listener);
            foreach (ProductDefinition definition in builder.m_Products)
            {
                ProductMetadata metadata = new ProductMetadata();
                metadata.localizedPriceString = prices[definition.id];
                controller.products.m_All.Add(new Product { definition = definition, metadata = metadata });
            }
            listener.OnInitialized(controller, controller);
        }

        private class StoreController : IStoreController, IExtensionProvider
        {
            private IStoreListener m_Listener;
            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener)
            {
                m_Listener = listener;
                products = new ProductCollection();
            }

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("Store: " + product.definition.id + (PayForTests ? " paid" : " not paid"));
                if (PayForTests)
                {
                    // The returned PurchaseProcessingResult is ignored here; in Unity, a Pending
                    // result leaves the purchase to be delivered again until it is confirmed.
                    m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            /// <summary>
            /// This always returns null here; in Unity, it returns the current store's extension,
            /// such as IAppleExtensions on iOS.
            /// </summary>
            public T GetExtension<T>() { return default(T); }
        }
    }
}
