/*
 * Config record from reward_config with just an id. RewardItemConfigData rows point to it through
 * their rewardConfigId.
 */
namespace TabTale
{
    /// <summary>
    /// A reward.
    /// </summary>
    public class RewardConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "reward_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new RewardConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "RewardConfigData: id:" + id;
        }
    }
}
