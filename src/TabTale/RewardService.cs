/*
 * Grants a reward by scanning every reward item config and dispatching the rewards list of each
 * row whose rewardConfigId matches, one signal per matching row.
 */
using System.Linq;

namespace TabTale
{
    /// <summary>
    /// Collects a reward: what its reward items give is granted.
    /// </summary>
    public class RewardService
    {
        [Inject]
        public RewardItemConfigModel rewardItemConfigModel { get; set; }

        [Inject]
        public CollectGameElementsSignal collectGameElementsSignal { get; set; }

        public void CollectReward(string rewardConfigId)
        {
            // An id that no row matches dispatches nothing.
            foreach (RewardItemConfigData rewardItem in rewardItemConfigModel.GetAllConfigs().Where(r => r.rewardConfigId == rewardConfigId))
            {
                collectGameElementsSignal.Dispatch(rewardItem.rewards);
            }
        }
    }
}
