namespace TabTale
{
    /// <summary>
    /// The friends' requests; the map only holds it.
    /// </summary>
    public class RequestsManager
    {
    }
}
