namespace TabTale
{
    /// <summary>
    /// Counts the levels played since the last interstitial; one is due after the configured number.
    /// </summary>
    public class InterstitialChecker
    {
        [Inject]
        public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

        private int playSessionCount;

        public bool ShouldDisplayInterstitial()
        {
            return playSessionCount >= generalParameterConfigModel.GetInt("InterstitialPlaySessions", 3);
        }

        public void IncreasePlaySessionCount()
        {
            playSessionCount++;
        }

        public void ResetPlaySessionCount()
        {
            playSessionCount = 0;
        }
    }
}
