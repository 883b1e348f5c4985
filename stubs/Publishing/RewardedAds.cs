// Plain stand-in for the ad SDK's rewarded ads: an ad is ready unless a test sets ready to false.
using TabTale.Publishing;

namespace TabTale.Plugins.Ads
{
    public class RewardedAds : IRewardedAds
    {
        public bool ready = true;

        public bool IsAdReady()
        {
            return ready;
        }
    }
}
