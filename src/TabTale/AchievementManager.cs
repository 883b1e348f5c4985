/*
 * Init runs after injection and builds one tracker per configured achievement whose saved data is
 * not done, giving each a back reference to this manager. IncreaseProgress and Complete look the
 * tracker up by id, pass it the social service, then save achievement progress. Unknown, finished
 * or removed ids are ignored without saving.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Keeps a tracker for each achievement not yet done, and saves their progress.
    /// </summary>
    public class AchievementManager
    {
        [Inject]
        public AchievementsConfigModel achievementsConfigModel { get; set; }

        [Inject]
        public AchievementStateModel achievementStateModel { get; set; }

        [Inject]
        public ISocialService socialService { get; set; }

        private Dictionary<string, AchievementTracker> trackers = new Dictionary<string, AchievementTracker>();

        [PostConstruct]
        public void Init()
        {
            foreach (AchievementsConfigData config in achievementsConfigModel.GetAllConfigs())
            {
                AchievementTrackerData data = achievementStateModel.GetAchievementTrackerData(config.id);
                if (!data.isDone)
                {
                    // Keyed by config id; a repeated config id keeps the later tracker.
                    trackers[config.id] = new AchievementTracker(config, data) { achievementManager = this };
                }
            }
        }

        public void IncreaseProgress(string id, int progress)
        {
            AchievementTracker tracker;
            if (trackers.TryGetValue(id, out tracker))
            {
                tracker.IncreaseProgress(socialService, progress);
                // Progress is saved once per call, after the tracker has updated.
                achievementStateModel.SaveAchievementProgress();
            }
        }

        public void Complete(string id)
        {
            AchievementTracker tracker;
            if (trackers.TryGetValue(id, out tracker))
            {
                tracker.Complete(socialService);
                achievementStateModel.SaveAchievementProgress();
            }
        }

        public void RemoveTrackerById(string id)
        {
            // Later calls for this id then do nothing, since both lookups miss.
            trackers.Remove(id);
        }
    }
}
