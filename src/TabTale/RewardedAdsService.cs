using TabTale.Publishing;

namespace TabTale
{
    /// <summary>
    /// Shows a rewarded ad when one is asked for, passes on the ad's will-show and closed events,
    /// and tells whether it was watched to earn the reward; with no ad ready the answer is no at
    /// once.
    /// </summary>
    public class RewardedAdsService
    {
        [Inject]
        public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

        [Inject]
        public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

        [Inject]
        public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

        [Inject]
        public RewardedAdWillShowSignal rewardedAdWillShowSignal { get; set; }

        [Inject]
        public RewardedAdClosedSignal rewardedAdClosedSignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            requestRewardedAdsSignal.AddListener(OnRequestRewardedAds);
        }

        private void OnRequestRewardedAds(GameElementData reward)
        {
            if (!rewardedAds.IsAdReady())
            {
                rewardedAdResultSignal.Dispatch(false, reward);
                return;
            }
            // Closed goes before the result, so the sound is restored before the reward's handlers
            // run.
            rewardedAds.ShowAd(rewardedAdWillShowSignal.Dispatch, watched =>
            {
                rewardedAdClosedSignal.Dispatch(watched);
                rewardedAdResultSignal.Dispatch(watched, reward);
            });
        }
    }
}
