namespace TabTale
{
    /// <summary>
    /// What an item grants.
    /// </summary>
    public class RewardItemConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "reward_item_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new RewardItemConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "RewardItemConfigData: id:" + id;
        }
    }
}
