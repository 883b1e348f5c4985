/*
 * Tracks one achievement's progress against its configured target. Increasing, setting or
 * completing progress each change the shared data record and then call CheckDoneAndReport. When
 * the target is reached, that check marks the data done, has the injected manager remove this
 * tracker by id, and reports the achievement to the social service.
 */
using System;
using TabTale;
using UnityEngine;

[Serializable]
public class AchievementTracker
{
    public AchievementTracker()
    {
    }

    public AchievementTracker(AchievementsConfigData config, AchievementTrackerData data)
    {
        this.config = config;
        this.data = data;
    }

    [Inject]
    public AchievementManager achievementManager { get; set; }
    public AchievementsConfigData config;
    public AchievementTrackerData data;

    public void IncreaseProgress(ISocialService service, int progress)
    {
        data.progress += progress;
        CheckDoneAndReport(service);
    }

    public void SetProgress(ISocialService service, int progress)
    {
        data.progress = progress;
        CheckDoneAndReport(service);
    }

    public void Complete(ISocialService service)
    {
        data.progress = config.progress;
        CheckDoneAndReport(service);
    }

    public void CheckDoneAndReport(ISocialService service)
    {
        // Using >= lets an overshoot count as done: with a target of 10, progress 8 plus 5 gives
        // 13, which passes.
        if (data.progress >= config.progress)
        {
            data.isDone = true;
            achievementManager.RemoveTrackerById(data.id);
            Debug.LogWarningFormat("Achievement Reached: {0}", data.id);

            // This reports full completion (100) to the service, whatever the raw progress count
            // is.
            service.ReportProgress(config.achievementId, 100);
        }
    }
}
