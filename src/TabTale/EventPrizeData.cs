namespace TabTale
{
    /// <summary>
    /// A prize of an event, reached at its score.
    /// </summary>
    public class EventPrizeData
    {
        public int value;
    }
}
