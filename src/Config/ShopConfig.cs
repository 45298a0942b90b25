/// <summary>
/// The shop's coin packs, in the order of the shop's buttons; the last regular product is the no-ads
/// item, which gives no coins.
/// </summary>
public static class ShopConfig
{
    public static readonly int[] CoinNum = { 200, 500, 1200, 2500, 6500, 0 };
    public static readonly string[] CoinPrice = { "$0.99", "$1.99", "$4.99", "$9.99", "$19.99", "$2.99" };
}
