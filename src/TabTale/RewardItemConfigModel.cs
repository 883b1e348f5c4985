namespace TabTale
{
    /// <summary>
    /// What the items grant.
    /// </summary>
    public class RewardItemConfigModel : ConfigModel<RewardItemConfigData>
    {
    }
}
