namespace TabTale
{
    /// <summary>
    /// The rewards.
    /// </summary>
    public class RewardConfigModel : ConfigModel<RewardConfigData>
    {
    }
}
