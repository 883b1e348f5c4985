// Stand-in for the ad SDK's rewarded ads as the framework names them: whether an ad is ready.
namespace TabTale
{
    public interface IRewardedAds
    {
        bool IsAdReady();
    }
}
