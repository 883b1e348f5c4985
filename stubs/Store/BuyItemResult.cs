// Stand-in for the store's answer to a purchase.
namespace TabTale
{
    public enum BuyItemResultCode
    {
        Success,
        InAppPurchaseFailed
    }

    public class BuyItemResult
    {
        public BuyItemResultCode resultCode;
    }
}
