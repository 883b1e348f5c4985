using TabTale.Publishing;

namespace TabTale
{
    /// <summary>
    /// Shows a rewarded ad when one is asked for, and tells whether it was watched to earn the
    /// reward; with no ad ready the answer is no at once.
    /// </summary>
    public class RewardedAdsService
    {
        [Inject]
        public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

        [Inject]
        public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

        [Inject]
        public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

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
            rewardedAds.ShowAd(watched => rewardedAdResultSignal.Dispatch(watched, reward));
        }
    }
}
