using System.Collections;
using Dramevio.UI.Widgets;
using UnityEngine;

/// <summary>
/// The in-app store: whether the platform store sells a product, at what price, and buying it. A
/// purchase ends a frame later with OnIAPStateChanged, carrying the store's receipt on success. The
/// licence and order being bought are kept here while the purchase runs.
/// </summary>
public class IAPManager : MonoBehaviour
{
    public delegate void IAPStateChange(PurchaseResult result, string receipt);

    public event IAPStateChange OnIAPStateChanged;

    public bool IsInitialized { get; private set; }

    public LicenceInfo CurrentLicence { get; set; }

    public string CurrentOrderID { get; set; }

    /// <summary>
    /// The platform store answers from the start, so the manager is ready once it exists.
    /// </summary>
    private void Awake()
    {
        IsInitialized = true;
    }

    public bool CheckIsAvailable(string productId)
    {
        return PlatformStore.IsPurchasable(productId);
    }

    /// <summary>
    /// The store's own price text, or null when it has none.
    /// </summary>
    public string GetPurchasePrice(string productId)
    {
        return PlatformStore.GetLocalizedPrice(productId);
    }

    public void BuyProduct(string productId)
    {
        StartCoroutine(Buy(productId));
    }

    /// <summary>
    /// Purchases restored by the store need no action here: ownership comes from the server's sync.
    /// </summary>
    public void RestorePurchases()
    {
        Debug.Log("Restored purchases: " + PlatformStore.Restore().Length);
    }

    private IEnumerator Buy(string productId)
    {
        yield return null;
        string receipt = PlatformStore.Purchase(productId);
        if (OnIAPStateChanged != null)
        {
            OnIAPStateChanged(receipt != null ? PurchaseResult.Success : PurchaseResult.Failed, receipt);
        }
    }
}
