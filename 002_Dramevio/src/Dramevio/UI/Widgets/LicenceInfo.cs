namespace Dramevio.UI.Widgets
{
    /// <summary>
    /// One purchase option of a package: how long it lasts, what it costs and the store product
    /// behind it. isAvailable is false when the store does not sell the product.
    /// </summary>
    public class LicenceInfo
    {
        public bool isAvailable;
        public string optionId;
        public string duration;
        public string price;
        public string venderId;
        public string productId;
    }
}
