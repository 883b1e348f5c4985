namespace TabTale
{
    /// <summary>
    /// The player's score in one event.
    /// </summary>
    public class EventStateData
    {
        public string id;
        public int score;
    }
}
