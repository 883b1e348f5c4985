namespace TabTale
{
    /// <summary>
    /// The kinds of an item's cost, as the element type a cost is stored under: a value in a
    /// currency, such as a door's graduation caps, is a currency cost.
    /// </summary>
    public static class CostType
    {
        public const GameElementType VALUE = GameElementType.Currency;
        public const GameElementType HARD_CURRENCY = GameElementType.Currency;
    }
}
