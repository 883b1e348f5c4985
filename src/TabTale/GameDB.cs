namespace TabTale
{
    /// <summary>
    /// The local store that IGameDB names; it holds nothing of its own.
    /// </summary>
    public class GameDB : IGameDB
    {
    }
}
