/*
 * Finds a reward item by its own id, not by rewardConfigId.
 */
namespace TabTale
{
    /// <summary>
    /// The game's rewards.
    /// </summary>
    public class RewardItemConfigModel : ConfigModel<RewardItemConfigData>
    {
        public RewardItemConfigData GetItemById(string id)
        {
            return GetConfig(id);
        }
    }
}
