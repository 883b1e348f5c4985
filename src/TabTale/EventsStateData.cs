/*
 * State record saved under the name eventState, holding one EventStateData per event.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Saved scores of the player in the events.
    /// </summary>
    public class EventsStateData : IStateData
    {
        public List<EventStateData> events = new List<EventStateData>();

        public string GetStateName()
        {
            return "eventState";
        }

        public IStateData Clone()
        {
            // The clone's list is new but its EventStateData objects are shared, so a score set
            // through one is seen in the other.
            return new EventsStateData() { events = new List<EventStateData>(events) };
        }

        public string ToLogString()
        {
            return "EventsStateData";
        }
    }
}
