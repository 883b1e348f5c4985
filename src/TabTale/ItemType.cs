namespace TabTale
{
    /// <summary>
    /// What kind of thing an item is: an item proper, a pack sold for its price, or a currency.
    /// </summary>
    public enum ItemType
    {
        Item,
        PackCost,
        Currency
    }
}
