using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// The events and their prizes.
    /// </summary>
    public class EventConfigModel : ConfigModel<EventConfigData>
    {
        public List<EventPrizeData> GetProgressionPrizes(string eventId)
        {
            return new List<EventPrizeData>(GetConfig(eventId).progressionPrizes);
        }
    }
}
