namespace TabTale
{
    /// <summary>
    /// An item of the game: what it is and what it costs.
    /// </summary>
    public class ItemConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "item_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new ItemConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "ItemConfigData: id:" + id;
        }
    }
}
