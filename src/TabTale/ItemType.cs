namespace TabTale
{
    /// <summary>
    /// What kind of thing an item is: an item proper, or a pack sold for its price; a currency,
    /// a power-up's level, a reward; for a group, a pack.
    /// </summary>
    public enum ItemType
    {
        Item,
        PackCost,
        Currency,
        Powerup,
        Reward,
        Pack
    }
}
