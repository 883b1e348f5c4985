namespace TabTale
{
    /// <summary>
    /// The framework's local store of configs and state; here the config models read Resources and
    /// the state models PlayerPrefs, so nothing calls it.
    /// </summary>
    public interface IGameDB
    {
    }
}
