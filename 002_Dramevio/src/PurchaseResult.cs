/// <summary>
/// How a store purchase ended.
/// </summary>
public enum PurchaseResult
{
    Success,
    Failed
}
