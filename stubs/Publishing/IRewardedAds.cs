// Stand-in for the ad SDK's rewarded ads interface.
namespace TabTale.Publishing
{
    public interface IRewardedAds
    {
        bool IsAdReady();
    }
}
