/*
 * Looks events up by id in the saved list and adds an empty entry for an unknown id. Only SetScore
 * saves, and it overwrites the score rather than adding to it.
 */
namespace TabTale
{
    /// <summary>
    /// The player's scores in the events, saved.
    /// </summary>
    public class EventStateModel : StateModel<EventsStateData>
    {
        public EventStateData GetEvent(string eventId)
        {
            EventStateData data = _data.events.Find(e => e.id == eventId);
            if (data == null)
            {
                data = new EventStateData() { id = eventId };
                _data.events.Add(data);
            }
            return data;
        }

        public void SetScore(string eventId, int score)
        {
            GetEvent(eventId).score = score;
            Save();
        }
    }
}
