namespace TabTale
{
    /// <summary>
    /// An achievement: its id on the social service and the progress that completes it.
    /// </summary>
    public class AchievementsConfigData : IConfigData
    {
        public string id;
        public string achievementId;
        public int progress;

        public string GetTableName()
        {
            return "achievements_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new AchievementsConfigData() { id = id, achievementId = achievementId, progress = progress };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "AchievementsConfigData: id:" + id;
        }
    }
}
