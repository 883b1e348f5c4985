namespace TabTale
{
    /// <summary>
    /// What kind of thing an item is: an item proper, or a pack sold for its price.
    /// </summary>
    public enum ItemType
    {
        Item,
        PackCost
    }
}
