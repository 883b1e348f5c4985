// Stand-in for the store's interface: buying an item answers through a promise.
namespace TabTale
{
    public interface IStoreManager
    {
        IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect);
    }
}
