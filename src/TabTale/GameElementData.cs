namespace TabTale
{
    public enum GameElementType
    {
        Currency,
        Item
    }

    /// <summary>
    /// An amount of one currency or item.
    /// </summary>
    public class GameElementData
    {
        public GameElementType type;
        public string key;
        public int value;
    }
}
