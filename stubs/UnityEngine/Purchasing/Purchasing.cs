// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that answers unpaid. The store
// initializes at once with the configured products; every purchase is declined and a restore brings
// back nothing. Only a test, by setting StandardPurchasingModule.ApproveForTests from its own code,
// can make a purchase go through. Listener callbacks come at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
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

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] all;

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule
    {
        /// <summary>
        /// For tests only, set from a test's own code: while true, purchases are paid. Nothing else
        /// sets it.
        /// </summary>
        public static bool ApproveForTests;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Opens the store with the builder's products and tells the listener at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.products.Select(d => new Product(d)).ToArray());
            Console.WriteLine("[IAP] store ready with " + builder.products.Count + " products");
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The billing service: controller, extension provider and Apple restore in one.</summary>
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal Store(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public void InitiatePurchase(Product product)
        {
            if (!StandardPurchasingModule.ApproveForTests)
            {
                Console.WriteLine("[IAP] purchase " + product.definition.id + " declined: not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Console.WriteLine("[IAP] purchase " + product.definition.id + " approved for a test");
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        /// <summary>Nothing was ever paid, so nothing comes back; the restore itself succeeds.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[IAP] restore: no purchases to restore");
            callback(true);
        }
    }
}
