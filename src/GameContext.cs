/*
 * Sets up the game's dependency injection and starts the game. mapBindings scans the assembly and
 * binds every concrete signal, config model and state model as one instance. It then binds the
 * services, with interfaces mapped to their implementations, and maps five signals to commands.
 * Launch creates the services that must listen from the start, stores the selected character from
 * MapStateModel in GameDefinitions, and loads the TapToPlay scene.
 */
using System;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Analytics;
using TabTale.Plugins.Ads;
using TabTale.Publishing;
using UnityEngine;

/// <summary>
/// The game's context: binds every signal, model, service and command, and launches the game.
/// </summary>
public class GameContext : MVCSContext
{
    public GameContext(MonoBehaviour view) : base(view, true)
    {
    }

    /// <summary>
    /// Every signal, config model and state model of the game is one instance for the context.
    /// </summary>
    private static bool IsContextSingleton(Type type)
    {
        // The walk starts at the base type, so only subclasses match and never BaseSignal or the
        // models themselves. A signal such as CollectGameElementsSignal reaches BaseSignal through
        // Signal<T>.
        for (Type t = type.BaseType; t != null; t = t.BaseType)
        {
            // Generic ancestors are compared by their definition, so any closed form, such as
            // ConfigModel<LevelConfigData>, matches.
            if (t == typeof(BaseSignal) || (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(ConfigModel<>) || t.GetGenericTypeDefinition() == typeof(StateModel<>))))
            {
                return true;
            }
        }
        return false;
    }

    protected override void mapBindings()
    {
        foreach (Type type in typeof(GameContext).Assembly.GetTypes())
        {
            // Abstract types and open generics are skipped because they cannot be instantiated.
            // Every other matching type in the assembly is bound with no further registration.
            if (!type.IsAbstract && !type.IsGenericTypeDefinition && IsContextSingleton(type))
            {
                injectionBinder.Bind(type).ToSingleton();
            }
        }

        // The game's services
        injectionBinder.Bind<SoundManager>().ToSingleton();
        injectionBinder.Bind<AchievementManager>().ToSingleton();
        injectionBinder.Bind<SignalBoard>().ToSingleton();
        injectionBinder.Bind<ItemServices>().ToSingleton();
        injectionBinder.Bind<RestrictionVerifier>().ToSingleton();
        injectionBinder.Bind<EnergySystemService>().ToSingleton();
        injectionBinder.Bind<TickerService>().ToSingleton();
        injectionBinder.Bind<EventSystemService>().ToSingleton();
        injectionBinder.Bind<InterstitialChecker>().ToSingleton();
        injectionBinder.Bind<OutfitService>().ToSingleton();
        injectionBinder.Bind<DeltaDNAEventsService>().ToSingleton();
        // Bound through To, so injecting the interface yields the one ModalityManager; the other
        // interface bindings below work the same way.
        injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
        injectionBinder.Bind<ObjectPool>().ToSingleton();
        injectionBinder.Bind<IBackButtonService>().To<BackButtonService>().ToSingleton();
        injectionBinder.Bind<IInterventionManager>().To<InterventionManager>().ToSingleton();
        injectionBinder.Bind<RateUsStateModel>().ToSingleton();
        injectionBinder.Bind<IGameDB>().To<GameDB>().ToSingleton();
        injectionBinder.Bind<RewardedAdsService>().ToSingleton();
        injectionBinder.Bind<InterstitialService>().ToSingleton();
        injectionBinder.Bind<GeneralServices>().ToSingleton();
        // IStoreManager and StoreManager both resolve to the same single StoreManager.
        injectionBinder.Bind<IStoreManager>().Bind<StoreManager>().To<StoreManager>().ToSingleton();
        injectionBinder.Bind<RewardService>().ToSingleton();
        injectionBinder.Bind<SaveGameChecker>().ToSingleton();
        injectionBinder.Bind<RequestsManager>().ToSingleton();
        // MysteryBoxData has no ToSingleton, so each injection gets a new instance.
        injectionBinder.Bind<MysteryBoxData>();

        // Stand-ins for outside services
        injectionBinder.Bind<ISocialService>().To<SocialService>().ToSingleton();
        injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton();
        injectionBinder.Bind<IAudience>().To<Audience>().ToSingleton();
        injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
        // Two interfaces with the same name from different namespaces share one RewardedAds
        // instance.
        injectionBinder.Bind<TabTale.Publishing.IRewardedAds>().Bind<TabTale.IRewardedAds>().To<RewardedAds>().ToSingleton();
        injectionBinder.Bind<ServerTime>().ToSingleton();
        injectionBinder.Bind<ModelSyncService>().ToSingleton();
        injectionBinder.Bind<MessagesService>().ToSingleton();
        injectionBinder.Bind<NetworkCheck>().ToSingleton();
        injectionBinder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
        injectionBinder.Bind<IBillingService>().To<BillingService>().ToSingleton();
        injectionBinder.Bind<ISocialNetworkService>().To<SocialNetworkService>().ToSingleton();
        injectionBinder.Bind<SocialNetworkLoginCompletedSignal>().ToSingleton();
        injectionBinder.Bind<RemoteImageService>().ToSingleton();
        injectionBinder.Bind<ISocialSync>().To<SocialSync>().ToSingleton();

        // Commands
        commandBinder.Bind<MatchStartedSignal>().To<MatchStartedCommand>();
        commandBinder.Bind<MatchEndedSignal>().To<MatchEndedCommand>();
        commandBinder.Bind<OpenMysteryBoxSignal>().To<ShowMysteryBoxModalCommand>();
        commandBinder.Bind<CollectGameElementsSignal>().To<CollectGameElementsCommand>();
        commandBinder.Bind<SocialNetworkLoginCompletedSignal>().To<SocialLoginCompletedCommand>();
    }

    /// <summary>
    /// Loads the configs and the saved state, creates what listens from the start, and shows the
    /// start screen.
    /// </summary>
    public override void Launch()
    {
        // Requesting these instances creates them now, so these services exist before the first
        // scene loads.
        injectionBinder.GetInstance<AchievementManager>();
        injectionBinder.GetInstance<SignalBoard>();
        injectionBinder.GetInstance<RewardedAdsService>();
        injectionBinder.GetInstance<InterstitialService>();
        injectionBinder.GetInstance<IBackButtonService>();
        injectionBinder.GetInstance<EnergySystemService>();
        injectionBinder.GetInstance<SaveGameChecker>();
        // The selected character is read before TapToPlay loads, so it is already set when that
        // scene starts.
        GameDefinitions.selectedCheater = injectionBinder.GetInstance<MapStateModel>().GetSelectedChar();
        Application.LoadLevel("TapToPlay");
    }
}
