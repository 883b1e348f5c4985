namespace TabTale
{
    /// <summary>
    /// A leaderboard: the game's name for it and its id on the platform's game service.
    /// </summary>
    public class LeaderboardConfigData : IConfigData
    {
        public string id;
        public string leaderboardId;

        public string GetTableName()
        {
            return "leaderboard_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new LeaderboardConfigData() { id = id, leaderboardId = leaderboardId };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "LeaderboardConfigData: id:" + id;
        }
    }
}
