// Stand-in for the platform store (App Store / Google Play billing) that the game's IAPManager sells through.
// There is no store here: it lists every product the game asks about, with no price of its own, but nothing is
// paid, so every purchase ends unpaid (refused) and a restore finds nothing. Only a test's own call to Offer
// prices a product and lets it be paid; buying that one succeeds with a receipt, and a restore then finds it.
using System;
using System.Collections.Generic;

public static class PlatformStore
{
    private static readonly Dictionary<string, string> Offers = new Dictionary<string, string>();
    private static readonly List<string> Bought = new List<string>();

    /// <summary>Lets a product be paid, at a price. The game never calls this: a test does.</summary>
    public static void Offer(string productId, string localizedPrice)
    {
        Offers[productId] = localizedPrice;
    }

    /// <summary>Takes the test's offer back and forgets that the product was bought.</summary>
    public static void Withdraw(string productId)
    {
        Offers.Remove(productId);
        Bought.Remove(productId);
    }

    /// <summary>Every product is listed.</summary>
    public static bool IsPurchasable(string productId)
    {
        return productId != null;
    }

    /// <summary>The price of a test's offer, or null: the store has no price of its own.</summary>
    public static string GetLocalizedPrice(string productId)
    {
        string price;
        return productId != null && Offers.TryGetValue(productId, out price) ? price : null;
    }

    /// <summary>Buys the product: the receipt of the transaction, or null when the store refuses.</summary>
    public static string Purchase(string productId)
    {
        if (productId == null || !Offers.ContainsKey(productId)) return null;
        if (!Bought.Contains(productId)) Bought.Add(productId);
        return "{\"Store\":\"PlatformStore\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"ProductID\":\"" + productId + "\"}";
    }

    /// <summary>The products bought before that the store gives back.</summary>
    public static string[] Restore()
    {
        return Bought.ToArray();
    }
}
