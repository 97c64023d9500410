// Stand-in for the platform store (App Store / Google Play billing) that the game's IAPManager sells through.
// There is no store here: it sells nothing, so every purchase is refused and a restore finds nothing. Only a
// test's own call to Offer lists a product; buying that one succeeds with a receipt, and a restore then finds it.
using System;
using System.Collections.Generic;

public static class PlatformStore
{
    private static readonly Dictionary<string, string> Offers = new Dictionary<string, string>();
    private static readonly List<string> Bought = new List<string>();

    /// <summary>Lists a product at a price. The game never calls this: a test does.</summary>
    public static void Offer(string productId, string localizedPrice)
    {
        Offers[productId] = localizedPrice;
    }

    /// <summary>Takes a product off the list and forgets that it was bought.</summary>
    public static void Withdraw(string productId)
    {
        Offers.Remove(productId);
        Bought.Remove(productId);
    }

    public static bool IsPurchasable(string productId)
    {
        return productId != null && Offers.ContainsKey(productId);
    }

    /// <summary>The price as the store shows it, or null for a product it does not sell.</summary>
    public static string GetLocalizedPrice(string productId)
    {
        string price;
        return productId != null && Offers.TryGetValue(productId, out price) ? price : null;
    }

    /// <summary>Buys the product: the receipt of the transaction, or null when the store refuses.</summary>
    public static string Purchase(string productId)
    {
        if (!IsPurchasable(productId)) return null;
        if (!Bought.Contains(productId)) Bought.Add(productId);
        return "{\"Store\":\"PlatformStore\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"ProductID\":\"" + productId + "\"}";
    }

    /// <summary>The products bought before that the store gives back.</summary>
    public static string[] Restore()
    {
        return Bought.ToArray();
    }
}
