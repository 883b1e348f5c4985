using TabTale;

/// <summary>
/// The watchers' beams.
/// </summary>
public class WatcherBeamConfigModel : ConfigModel<WatcherBeamConfigData>
{
    public WatcherBeamConfigData GetWatcherBeamConfigById(string id)
    {
        return GetConfig(id);
    }
}
