/*
 * Config record from the event_config table, keyed by id, carrying the event's progression prizes.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// An event and its progression prizes.
    /// </summary>
    public class EventConfigData : IConfigData
    {
        public string id;
        public List<EventPrizeData> progressionPrizes = new List<EventPrizeData>();

        public string GetTableName()
        {
            return "event_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // The clone gets its own prizes list, so entries added to or removed from one list
            // don't appear in the other.
            return new EventConfigData() { id = id, progressionPrizes = new List<EventPrizeData>(progressionPrizes) };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "EventConfigData: id:" + id;
        }
    }
}
