namespace TabTale
{
    /// <summary>
    /// Adjusts a level's difficulty while it is played.
    /// </summary>
    public interface IInterventionManager
    {
        void Init();
        string GetLogString();
    }
}
