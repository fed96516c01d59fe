// Stand-in for Unity IAP: billing that takes no money. Purchases fail unpaid unless a test sets
// UnityPurchasing.approvePurchases; restoring restores nothing. Answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class IDs : Dictionary<string, string>
    {
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
    }

    public class ProductCollection : List<Product>
    {
        public Product WithID(string id)
        {
            return Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
        {
            // The stand-in store knows products by id only.
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Stand-in only: purchases are approved only while this is true; only tests set it.
        public static bool approvePurchases;

        static UnityPurchasing()
        {
            Engine.OnReset += () => approvePurchases = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            Debug.Log("UnityPurchasing: initialize with " + builder.products.Count + " product(s)");
            // Always answers OnInitialized here and never OnInitializeFailed, and it fetches no
            // product data from a store, which Unity IAP does before it reports.
            Engine.Post(() => listener.OnInitialized(store, store));
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                bool approve = approvePurchases;
                Engine.Post(() =>
                {
                    Debug.Log("UnityPurchasing: purchase of " + product.definition.id + (approve ? " approved" : " not paid"));
                    if (approve)
                    {
                        // The PurchaseProcessingResult that comes back is ignored here, while in
                        // Unity IAP a Pending result keeps the transaction open until it is
                        // confirmed.
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                    else
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public T GetExtension<T>() where T : class
            {
                return this as T;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("UnityPurchasing: restore, nothing to restore");
                Engine.Post(() => callback(false));
            }
        }
    }
}
