// Stand-in for UnityEngine.Purchasing (Unity IAP): a store that knows the products the game registers and sells
// nothing. Initialize answers OnInitialized at once; every product is available but has no receipt; a purchase
// is never paid and ends in OnPurchaseFailed(product, UserCancelled). Only a test's own call,
// StoreStandIn.CompleteNextPurchaseForTest(productId), makes the next purchase of that product end in
// ProcessPurchase; such a product then has a receipt for the rest of the process (StoreStandIn.Reset forgets it).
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

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        internal readonly ProductType type;

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; }
        public string localizedPriceString { get; }

        internal ProductMetadata(string localizedTitle, string localizedPriceString)
        {
            this.localizedTitle = localizedTitle;
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
        public bool hasReceipt => StoreStandIn.owned.Contains(definition.id);

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // The store has no catalogue: the title is the id and no price is known.
            metadata = new ProductMetadata(definition.id, "");
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn(listener, builder.products.Select(d => new Product(d)).ToArray());
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store behind UnityPurchasing; its static methods are for tests only.</summary>
    public sealed class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly HashSet<string> owned = new HashSet<string>();
        private static readonly HashSet<string> toComplete = new HashSet<string>();

        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        internal StoreStandIn(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        /// <summary>Test only: the next purchase of this product is paid and reaches ProcessPurchase.</summary>
        public static void CompleteNextPurchaseForTest(string productId)
        {
            toComplete.Add(productId);
        }

        /// <summary>Test only: forget every product bought through CompleteNextPurchaseForTest and every pending one.</summary>
        public static void Reset()
        {
            owned.Clear();
            toComplete.Clear();
        }

        public void InitiatePurchase(Product product)
        {
            if (!toComplete.Remove(product.definition.id))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            if (product.definition.type != ProductType.Consumable)
            {
                owned.Add(product.definition.id);
            }
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Nothing was paid, so there is nothing to restore.
            callback(false);
        }
    }
}
