/*
 * Strange signal that passes one AchievementTracker to its listeners when dispatched.
 */
using strange.extensions.signal.impl;
using TabTale;

public class RemoveAchievementTrackerSignal : Signal<AchievementTracker>
{
}
