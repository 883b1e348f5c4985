namespace TabTale
{
    /// <summary>
    /// A leaderboard.
    /// </summary>
    public class LeaderboardConfigData : IConfigData
    {
        public string id;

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
            return new LeaderboardConfigData() { id = id };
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
