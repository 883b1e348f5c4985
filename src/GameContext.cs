using strange.extensions.context.impl;
using TabTale;
using UnityEngine;

/// <summary>
/// The game's context: binds every signal, model, service and command, and launches the game.
/// </summary>
public class GameContext : MVCSContext
{
    public GameContext(MonoBehaviour view) : base(view, true)
    {
    }

    protected override void mapBindings()
    {
        // Signals
        injectionBinder.Bind<RequestInterstitialSignal>().ToSingleton();
        injectionBinder.Bind<InterstitialDoneSignal>().ToSingleton();
        injectionBinder.Bind<RequestAppShelfSignal>().ToSingleton();
        injectionBinder.Bind<RequestRewardedAdsSignal>().ToSingleton();
        injectionBinder.Bind<RewardedAdWillShowSignal>().ToSingleton();
        injectionBinder.Bind<RewardedAdClosedSignal>().ToSingleton();
        injectionBinder.Bind<ModelSyncCompletedSignal>().ToSingleton();
        injectionBinder.Bind<MatchStartedSignal>().ToSingleton();
        injectionBinder.Bind<MatchEndedSignal>().ToSingleton();
        injectionBinder.Bind<FirstWinInLevelSignal>().ToSingleton();
        injectionBinder.Bind<FeedingEnded>().ToSingleton();
        injectionBinder.Bind<RemoveAchievementTrackerSignal>().ToSingleton();

        // Configs and saved state
        injectionBinder.Bind<MapConfigModel>().ToSingleton();
        injectionBinder.Bind<AchievementsConfigModel>().ToSingleton();
        injectionBinder.Bind<AchievementStateModel>().ToSingleton();
        injectionBinder.Bind<MatchStateModel>().ToSingleton();

        // Services
        injectionBinder.Bind<ISocialService>().To<SocialService>().ToSingleton();
        injectionBinder.Bind<SoundManager>().ToSingleton();
        injectionBinder.Bind<AchievementManager>().ToSingleton();
        injectionBinder.Bind<SignalBoard>().ToSingleton();
    }

    /// <summary>
    /// Loads the configs and the saved state, and creates what listens from the start.
    /// </summary>
    public override void Launch()
    {
        injectionBinder.GetInstance<MapConfigModel>().GetMapConfigById();
        injectionBinder.GetInstance<AchievementManager>();
        injectionBinder.GetInstance<SignalBoard>();
    }
}
