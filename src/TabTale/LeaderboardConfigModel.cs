namespace TabTale
{
    /// <summary>
    /// The leaderboards.
    /// </summary>
    public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData>
    {
    }
}
