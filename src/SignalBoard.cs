/*
 * Tracks the current advertising phase in adState from the injected ad signals, and mutes all
 * sound while a rewarded video plays. Initialize, which runs after injection, resets the state to
 * NONE and subscribes the handlers. The first-win signal only stores its level in lastLevelWin.
 */
using TabTale;
using strange.extensions.signal.impl;

public class SignalBoard {

    public enum AdState
    {
        NONE,
        INTERSTITIAL_OPENED,
        INTERSTITIAL_CLOSED,
        VIDEO_REQUESTED,
        VIDEO_OPENED,
        VIDEO_CLOSED
    }

    public AdState adState;
    private int lastLevelWin;

    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }
    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }
    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }
    [Inject]
    public RequestAppShelfSignal requestAppShelfSignal { get; set; }
    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
    [Inject]
    public RewardedAdWillShowSignal rewardedAdWillShowSignal { get; set; }
    [Inject]
    public RewardedAdClosedSignal rewardedAdClosedSignal { get; set; }
    [Inject]
    public FirstWinInLevelSignal FirstWinInLevelSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    
    [PostConstruct]
    public void Initialize()
    {
        adState = AdState.NONE;
        // Add listeners
        requestInterstitialSignal.AddListener(OnInterstitialRequested);
        interstitialDoneSignal.AddListener(OnInterstitialDone);
        requestRewardedAdsSignal.AddListener(OnRequestRewardedAds);
        rewardedAdWillShowSignal.AddListener(OnRewardedAdWillShow);
        rewardedAdClosedSignal.AddListener(OnRewardedAdClosed);
        
        FirstWinInLevelSignal.AddListener(OnFirstLevelWin);
    }
    
    public void OnInterstitialRequested() {
        adState = AdState.INTERSTITIAL_OPENED;
    }
    
    public void OnInterstitialDone(TabTale.Publishing.LocationResult result) {
        // A done signal changes the state only after an interstitial request, so one that arrives
        // during a video flow leaves the video state untouched.
        if (adState == AdState.INTERSTITIAL_OPENED) {
            adState = AdState.INTERSTITIAL_CLOSED;
        }
    }
    
    public void OnRequestRewardedAds(GameElementData data) {
        // A new request overwrites any state, including an interstitial still marked as opened.
        adState = AdState.VIDEO_REQUESTED;
    }
    
    public void OnRewardedAdWillShow() {
        // Every layer is muted before the video shows. Closing the video unmutes them and sets the
        // closed state whatever the result argument is.
        soundManager.MuteAllLayers();
        adState = AdState.VIDEO_OPENED;
    }
    
    public void OnRewardedAdClosed(bool result) {
        soundManager.UnMuteAllLayers(true);
        adState = AdState.VIDEO_CLOSED;
    }

    public void OnFirstLevelWin(int level)
    {
        lastLevelWin = level;
    }
}
