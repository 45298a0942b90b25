using System;
using System.Collections.Generic;
using System.Globalization;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The store listener. Products by index: the shop's six (ShopConfig; the one with no coins is the
/// no-ads item), then the three super-sale packs (SuperSaleConfig.Sales) at 6, 7 and 8. The callers
/// show MaskDlg before buying; every outcome, and the end of a restore, hides it.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    private static Purchaser instance;
    public static Purchaser Instance { get { return instance; } }

    private readonly List<IAPItem> items = new List<IAPItem>();
    private IStoreController storeController;
    private IExtensionProvider storeExtensions;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        for (int i = 0; i < ShopConfig.CoinNum.Length; i++)
        {
            bool noAds = ShopConfig.CoinNum[i] == 0;
            items.Add(new IAPItem
            {
                productID = noAds ? "no_ads" : "coins_" + ShopConfig.CoinNum[i],
                productType = noAds ? ProductType.NonConsumable : ProductType.Consumable,
                coinNum = ShopConfig.CoinNum[i],
                // "$0.99" is 99 cents, the unit of the sale prices.
                price = (int)(decimal.Parse(ShopConfig.CoinPrice[i].TrimStart('$'), CultureInfo.InvariantCulture) * 100)
            });
        }
        foreach (Dictionary<string, int> sale in SuperSaleConfig.Sales)
        {
            items.Add(new IAPItem
            {
                productID = "sale_coins_" + sale["num"],
                productType = ProductType.Consumable,
                coinNum = sale["num"],
                price = sale["price"]
            });
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAPItem item in items)
        {
            builder.AddProduct(item.productID, item.productType);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProduct(int index)
    {
        storeController.InitiatePurchase(storeController.products.WithID(items[index].productID));
    }

    public void RestorePurchases()
    {
        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("restore purchases finished: " + result);
            MaskDlg.Instance.Disable();
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensions = extensions;
    }

    /// <summary>
    /// A paid product: its coins, or the removal of ads; a sale pack also ends the running sale.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        int index = items.FindIndex(item => item.productID == e.purchasedProduct.definition.id);
        IAPItem bought = items[index];
        UserDataStruct data = UserData.Instance.GetService();
        Debug.Log("purchased " + bought.productID);
        if (bought.coinNum > 0)
        {
            // The counter counts up from the old balance, as a coin reward's does.
            Functions.Instance.AnimateNum(data.Coin, bought.coinNum, Functions.Instance.GetCurrentCoinLabel().GetComponent<Text>());
            data.Coin += bought.coinNum;
        }
        else
        {
            data.RemoveAdPurchased = true;
            ElbeLorAdManager.Instance.HideBanner();
        }
        if (index >= ShopConfig.CoinNum.Length)
        {
            // Sale type 0, the first-buy pack, is offered until bought; the sale then goes into its
            // cooldown, after which SuperSaleManager starts the next one.
            if (index == ShopConfig.CoinNum.Length)
            {
                data.FreshManSalePurchased = true;
            }
            data.SaleStartTimeStamp = 0;
            data.SaleCDStartTimeStamp = DateTime.Now.Ticks;
        }
        data.MoneySpend += bought.price;
        UserData.Instance.Save();
        MaskDlg.Instance.Disable();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("purchase " + product.definition.id + " failed: " + reason);
        MaskDlg.Instance.Disable();
    }
}
