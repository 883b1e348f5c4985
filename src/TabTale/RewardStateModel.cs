namespace TabTale
{
    /// <summary>
    /// The rewards the player has claimed.
    /// </summary>
    public class RewardStateModel : StateModel<RewardStateData>
    {
        public void ClaimReward(string rewardConfigId, string rewardItemId)
        {
            _data.claimed.Add(rewardConfigId + ":" + rewardItemId);
            Save();
        }
    }
}
