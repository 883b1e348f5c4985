// Stand-in for the ad SDK's rewarded ads interface.
using System;

namespace TabTale.Publishing
{
    public interface IRewardedAds : TabTale.IRewardedAds
    {

        void ShowAd(Action onWillShow, Action<bool> onClosed);
    }
}
