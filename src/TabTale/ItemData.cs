namespace TabTale
{
    /// <summary>
    /// An item the player owns: how many, and whether it is in use.
    /// </summary>
    public class ItemData
    {
        public string itemConfigId;
        public int quantity;
        public bool inUse;
    }
}
