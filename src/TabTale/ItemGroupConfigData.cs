namespace TabTale
{
    /// <summary>
    /// A group of items, such as a shop's tab.
    /// </summary>
    public class ItemGroupConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "item_group_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new ItemGroupConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "ItemGroupConfigData: id:" + id;
        }
    }
}
