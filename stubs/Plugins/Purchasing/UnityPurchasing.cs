// Stand-in for Unity IAP (namespaces UnityEngine.Purchasing and UnityEngine.Purchasing.Extension), a
// billing service, with only the types the game's code uses. Nothing is ever charged:
// - UnityPurchasing.Initialize succeeds on the next frame (IStoreListener.OnInitialized) with the
//   products of the builder; the Apple extension's RestoreTransactions answers true on the next frame
//   (nothing to restore).
// - Every IStoreController.InitiatePurchase answers unpaid on the next frame:
//   OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined) (ProductUnavailable for an id the
//   builder did not add).
// - Test hook: UnityPurchasing.TestPayNextPurchase(), called by a test's own code, makes the NEXT
//   InitiatePurchase pay: ProcessPurchase(purchasedProduct) with the receipt
//   {"Store":"stand-in","TransactionID":"<guid>","Payload":"paid:<productId>:<guid>"}.
//   No setting, environment variable or file turns it on.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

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

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }

        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }

        // The unified receipt JSON of the last purchase; null before one.
        public string receipt { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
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

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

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

    public static class UnityPurchasing
    {
        static bool payNextPurchase;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            EngineLoop.Post(() => listener.OnInitialized(store, store));
        }

        // Test hook (see the top of the file): the next InitiatePurchase pays.
        public static void TestPayNextPurchase()
        {
            payNextPurchase = true;
        }

        internal static bool TakePayNextPurchase()
        {
            bool pay = payNextPurchase;
            payNextPurchase = false;
            return pay;
        }
    }

    // The store behind the controller and the extensions.
    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        readonly List<Product> products = new List<Product>();

        public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            foreach (ProductDefinition d in definitions)
            {
                products.Add(new Product(d));
            }
        }

        public void InitiatePurchase(string productId)
        {
            bool pay = UnityPurchasing.TakePayNextPurchase();
            Product product = products.Find(p => p.definition.id == productId);
            if (product == null)
            {
                Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable));
                EngineLoop.Post(() => listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!pay)
            {
                EngineLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            string transactionId = Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"paid:"
                + productId.Replace("\\", "\\\\").Replace("\"", "\\\"") + ":" + transactionId + "\"}";
            EngineLoop.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            EngineLoop.Post(() => callback(true));
        }
    }
}
