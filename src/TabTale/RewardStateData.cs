/*
 * Saved-state record named rewardState that lists claimed rewards as strings; ToLogString joins
 * them with commas.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// The rewards claimed, as "rewardConfigId:rewardItemId", saved.
    /// </summary>
    public class RewardStateData : IStateData
    {
        public List<string> claimed = new List<string>();

        public string GetStateName()
        {
            return "rewardState";
        }

        public IStateData Clone()
        {
            // The clone has its own list, so adding a claim to it leaves the original unchanged.
            return new RewardStateData() { claimed = new List<string>(claimed) };
        }

        public string ToLogString()
        {
            return "RewardStateData: claimed:" + string.Join(",", claimed);
        }
    }
}
