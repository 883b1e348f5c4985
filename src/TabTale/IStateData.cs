namespace TabTale
{
    /// <summary>
    /// A player's saved state: kept by a StateModel under its state name.
    /// </summary>
    public interface IStateData
    {
        string GetStateName();
        string ToLogString();
        IStateData Clone();
    }
}
