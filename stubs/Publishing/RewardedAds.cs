// Plain stand-in for the ad SDK's rewarded ads: ready; a shown ad tells it will show at once and closes watched on the next frame, unless a test says otherwise.
using System;
using TabTale.Publishing;

namespace TabTale.Plugins.Ads
{
    public class RewardedAds : TabTale.Publishing.IRewardedAds
    {
        public bool ready = true;
        public bool watched = true;

        public bool IsAdReady()
        {
            return ready;
        }

        public void ShowAd(Action onWillShow, Action<bool> onClosed)
        {
            bool result = watched;
            onWillShow();
            ShownAd.Show("RewardedAd", () => onClosed(result));
        }
    }
}
