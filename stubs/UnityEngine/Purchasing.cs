// Stand-in for Unity IAP (UnityEngine.Purchasing). There is no store here: initialization succeeds with the
// products the builder names, and every purchase ends unpaid in OnPurchaseFailed. Nothing makes it report a
// purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown,
    }

    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    /// <summary>Store-side product details; no store answers here, so they are empty.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString => "";
        public string isoCurrencyCode => "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) => this.definition = definition;

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true, where Unity IAP sets it from the store's answer; here every product reads
        /// as buyable, though each purchase fails.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt => null;
    }

    public class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(IEnumerable<Product> products) => this.products = products.ToList();

        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        PurchaseEventArgs() { }

        public Product purchasedProduct { get; private set; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// The modules are ignored and the builder only collects the products added to it, whereas
        /// Unity IAP uses the module to pick the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        sealed class UnpaidStore : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            public UnpaidStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions.Select(d => new Product(d)));
            }

            public ProductCollection products { get; }

            /// <summary>
            /// Unity IAP hands the purchase to the store; here OnPurchaseFailed follows one frame
            /// later with PurchasingUnavailable, whatever the product.
            /// </summary>
            public void InitiatePurchase(Product product)
                => EngineHost.RunNextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));

            public T GetExtension<T>() where T : IStoreExtension => default;
        }

        /// <summary>Answers OnInitialized on the next frame, as the store does asynchronously.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new UnpaidStore(listener, builder.products);
            EngineHost.RunNextFrame(() => listener.OnInitialized(store, store));
        }
    }
}
