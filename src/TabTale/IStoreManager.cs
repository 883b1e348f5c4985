namespace TabTale
{
    /// <summary>
    /// Buys the game's items; the answer comes through a promise.
    /// </summary>
    public interface IStoreManager
    {
        IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect);

        IPromise<BuyItemResult> BuyItemGroup(string groupId);
    }
}
