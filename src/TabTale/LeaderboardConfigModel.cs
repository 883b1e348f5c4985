/*
 * Turns a leaderboard config id into the leaderboardId field of the LeaderboardConfigData that
 * GetConfig returns for it.
 */
namespace TabTale
{
    /// <summary>
    /// The game's leaderboards.
    /// </summary>
    public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData>
    {
        public string GetLeaderboardId(string id)
        {
            return GetConfig(id).leaderboardId;
        }
    }
}
