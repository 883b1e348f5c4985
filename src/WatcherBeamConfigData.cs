using TabTale;

/// <summary>
/// A watcher's beam.
/// </summary>
public class WatcherBeamConfigData : IConfigData
{
    public string id;

    public string GetTableName()
    {
        return "watcher_beam_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        return new WatcherBeamConfigData() { id = id };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "WatcherBeamConfigData: id:" + id;
    }
}
