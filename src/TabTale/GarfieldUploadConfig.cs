/*
 * Pushes configuration to a sync service. When the view starts, it goes through a fixed list of
 * injected config models. For every config entry in each model, it starts a coroutine that runs
 * ModelSyncService.UploadConfig on that entry. The coroutines run on this MonoBehaviour, so Start
 * returns without waiting for any upload to finish. Unity stops the uploads if this object is
 * destroyed or deactivated before they complete.
 */
namespace TabTale
{
    public class GarfieldUploadConfig : GameView
    {
        [Inject]
        public IGameDB gameDB { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public IAPConfigModel iapConfigModel { get; set; }

        [Inject]
        public AchievementsConfigModel achievementsConfigModel { get; set; }

        [Inject]
        public LeaderboardConfigModel leaderboardConfigModel { get; set; }

        [Inject]
        public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

        [Inject]
        public CategoryConfigModel categoryConfigModel { get; set; }

        [Inject]
        public TextConfigModel textConfigModel { get; set; }

        [Inject]
        public ModelSyncService modelSyncService { get; set; }

        [Inject]
        public RankConfigModel rankConfigModel { get; set; }

        [Inject]
        public MapConfigModel mapConfigModel { get; set; }

        [Inject]
        public WatcherConfigModel watcherConfigModel { get; set; }

        [Inject]
        public WatcherBeamConfigModel watcherBeamConfigModel { get; set; }

        [Inject]
        public VisualStyleConfigModel visualStyleConfigModel { get; set; }

        [Inject]
        public PowerupConfigModel powerupConfigModel { get; set; }

        [Inject]
        public PatronConfigModel patronConfigModel { get; set; }

        [Inject]
        public OutfitConfigModel outfitConfigModel { get; set; }

        [Inject]
        public LevelConfigModel levelConfigModel { get; set; }

        [Inject]
        public LayoutConfigModel layoutConfigModel { get; set; }

        [Inject]
        public CollectibleConfigModel collectibleConfigModel { get; set; }

        [Inject]
        public EventConfigModel eventConfigModel { get; set; }

        [Inject]
        public ItemGroupConfigModel itemGroupConfigModel { get; set; }

        [Inject]
        public RewardConfigModel rewardConfigModel { get; set; }

        [Inject]
        public RewardItemConfigModel rewardItemConfigModel { get; set; }

        [Inject]
        public strange.extensions.injector.api.IInjectionBinder injectionBinder { get; set; }

        /// <summary>
        /// Uploads every injected config model once this view starts.
        /// </summary>
        private void Start()
        {
            // The uploads start in this order. Each coroutine's code runs immediately up to its
            // first yield, so the text and general-parameter uploads begin first.
            UploadConfigModel (textConfigModel);
            UploadConfigModel (generalParametersConfigModel);
            UploadConfigModel (itemConfigModel);
            UploadConfigModel (iapConfigModel);

            UploadConfigModel (rankConfigModel);
            UploadConfigModel (achievementsConfigModel);
            UploadConfigModel (leaderboardConfigModel);
            UploadConfigModel (levelConfigModel);
            UploadConfigModel (categoryConfigModel);
            UploadConfigModel (mapConfigModel);
            UploadConfigModel (watcherConfigModel);
            UploadConfigModel (watcherBeamConfigModel);
            UploadConfigModel (visualStyleConfigModel);
            UploadConfigModel (powerupConfigModel);
            UploadConfigModel (patronConfigModel);
            UploadConfigModel (outfitConfigModel);

            UploadConfigModel(layoutConfigModel);

            UploadConfigModel(collectibleConfigModel);
            UploadConfigModel(eventConfigModel);

            UploadConfigModel(itemGroupConfigModel);
            UploadConfigModel(rewardConfigModel);
            UploadConfigModel(rewardItemConfigModel);

        }

        /// <summary>
        /// The generic constraint lets one helper take any ConfigModel&lt;T&gt; whose data type is
        /// a class implementing IConfigData. A model with no configs starts no coroutine.
        /// </summary>
        private void UploadConfigModel<T>(ConfigModel<T> model) where T : class, IConfigData , new()
        {
            var configs = model.GetAllConfigs();

            foreach (var config in configs)
            {
                // Each entry gets its own coroutine, so a model with N configs starts N uploads
                // that run concurrently. A failure in one does not stop the others from being
                // started.
                StartCoroutine (modelSyncService.UploadConfig (config));
            }
        }
    }
}
