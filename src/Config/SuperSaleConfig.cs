using System.Collections.Generic;

/// <summary>
/// The timed super sale: its three packs by sale type (0 is the first-buy pack), prices in cents,
/// and the sale and cooldown lengths in seconds.
/// </summary>
public static class SuperSaleConfig
{
    public static readonly Dictionary<string, int>[] Sales =
    {
        new Dictionary<string, int> { { "num", 500 }, { "price", 199 }, { "discount", 80 } },
        new Dictionary<string, int> { { "num", 1200 }, { "price", 499 }, { "discount", 60 } },
        new Dictionary<string, int> { { "num", 3000 }, { "price", 999 }, { "discount", 50 } },
    };

    public const int SuperSaleTime = 2 * 60 * 60;
    public const int SuperSaleCDTime = 22 * 60 * 60;
}
