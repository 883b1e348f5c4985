// Stand-in for the ad SDK's rewarded ads interface.
using System;

namespace TabTale.Publishing
{
    public interface IRewardedAds
    {
        bool IsAdReady();
        void ShowAd(Action<bool> onClosed);
    }
}
