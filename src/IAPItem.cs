/*
 * Serializable store entry that pairs a product ID and type with a coin amount and price.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class IAPItem {
    public string productID;
    public ProductType productType; 
    public int coinNum;
    public int price;
}
