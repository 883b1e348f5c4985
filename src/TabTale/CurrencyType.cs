namespace TabTale
{
    /// <summary>
    /// How an item is paid for: as its config says (real money for an item with an IAP product,
    /// else its costs), or with real money (the hard currency of the app store).
    /// </summary>
    public enum CurrencyType
    {
        AutoDetect,
        HardCurrency
    }
}
