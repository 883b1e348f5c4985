/*
 * Signals for interstitials, the app shelf and rewarded ads. The rewarded request and result carry
 * a GameElementData, the closed and result signals carry a bool, and the interstitial done signal
 * carries a LocationResult.
 */
using strange.extensions.signal.impl;

namespace TabTale
{
    public class RequestInterstitialSignal : Signal { }

    public class InterstitialDoneSignal : Signal<TabTale.Publishing.LocationResult> { }

    public class RequestAppShelfSignal : Signal { }

    public class RequestRewardedAdsSignal : Signal<GameElementData> { }

    public class RewardedAdWillShowSignal : Signal { }

    public class RewardedAdClosedSignal : Signal<bool> { }

    public class RewardedAdResultSignal : Signal<bool, GameElementData> { }

    public class LocationLoadedSignal : Signal { }
}
