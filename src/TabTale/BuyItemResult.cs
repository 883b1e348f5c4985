namespace TabTale
{
    public enum BuyItemResultCode
    {
        Success,
        InAppPurchaseFailed,
        InsufficientCurrency
    }

    /// <summary>
    /// The store's answer to a purchase.
    /// </summary>
    public class BuyItemResult
    {
        public BuyItemResultCode resultCode;
    }
}
