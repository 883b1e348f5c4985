namespace TabTale
{
    public enum MatchStatus
    {
        Ready,
        Playing,
        Pause,
        Won,
        Lost
    }

    /// <summary>
    /// The match in play: its level and how it stands.
    /// </summary>
    public class MatchStateData : IStateData
    {
        public string levelConfigId = string.Empty;
        public MatchStatus status = MatchStatus.Ready;

        public string GetStateName()
        {
            return "matchState";
        }

        public string ToLogString()
        {
            return "MatchStateData: level:" + levelConfigId + " status:" + status;
        }

        public IStateData Clone()
        {
            return new MatchStateData() { levelConfigId = levelConfigId, status = status };
        }
    }
}
