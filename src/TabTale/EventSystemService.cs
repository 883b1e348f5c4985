/*
 * Joins configured events with their saved state: every event in the config model counts as
 * current, and fetching it creates its state entry if missing.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// The events running now, each with the player's score.
    /// </summary>
    public class EventSystemService
    {
        [Inject]
        public EventConfigModel eventConfigModel { get; set; }

        [Inject]
        public EventStateModel eventStateModel { get; set; }

        /// <summary>
        /// Each call can add entries for new configs to the state list; they stay unsaved until a
        /// score is set.
        /// </summary>
        public List<EventStateData> GetCurrentEvents()
        {
            List<EventStateData> events = new List<EventStateData>();
            foreach (EventConfigData config in eventConfigModel.GetAllConfigs())
            {
                events.Add(eventStateModel.GetEvent(config.id));
            }
            return events;
        }

        /// <summary>
        /// True whenever at least one event config exists; nothing else is checked.
        /// </summary>
        public bool HaveAvailableEvents()
        {
            return GetCurrentEvents().Count > 0;
        }

        public void UpdateEventScore(string eventId, int score)
        {
            eventStateModel.SetScore(eventId, score);
        }
    }
}
