namespace TabTale
{
    /// <summary>
    /// Starts and ends the match in a level, and announces both.
    /// </summary>
    public class MatchStateModel : StateModel<MatchStateData>
    {
        [Inject]
        public MatchStartedSignal matchStartedSignal { get; set; }

        [Inject]
        public MatchEndedSignal matchEndedSignal { get; set; }

        public void StartMatchInLevel(string levelConfigId)
        {
            _data.levelConfigId = levelConfigId;
            _data.status = MatchStatus.Playing;
            Save();
            matchStartedSignal.Dispatch((MatchStateData)_data.Clone());
        }

        public void EndMatch(MatchStatus status)
        {
            _data.status = status;
            Save();
            matchEndedSignal.Dispatch((MatchStateData)_data.Clone());
        }

        public string GetLevel()
        {
            return _data.levelConfigId;
        }
    }
}
