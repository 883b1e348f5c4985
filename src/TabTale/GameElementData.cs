namespace TabTale
{
    public enum GameElementType
    {
        Currency,
        Item,
        State
    }

    /// <summary>
    /// An amount of one currency, item or state value.
    /// </summary>
    public class GameElementData
    {
        public GameElementType type;
        public string key;
        public int value;

        public GameElementData()
        {
        }

        public GameElementData(GameElementType type, string key, int value)
        {
            this.type = type;
            this.key = key;
            this.value = value;
        }
    }
}
