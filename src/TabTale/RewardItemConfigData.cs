/*
 * Config row from reward_item_config listing what one reward item grants. RewardService dispatches
 * the rewards of every row whose rewardConfigId matches the reward collected.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// A reward: the currencies and items it grants.
    /// </summary>
    public class RewardItemConfigData : IConfigData
    {
        public string id;
        /// <summary>
        /// Several rows may share one rewardConfigId; collecting that reward grants all of them.
        /// </summary>
        public string rewardConfigId;
        public List<GameElementData> rewards = new List<GameElementData>();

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
            return new RewardItemConfigData() { id = id, rewardConfigId = rewardConfigId, rewards = new List<GameElementData>(rewards) };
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
