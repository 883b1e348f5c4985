using TabTale;

/// <summary>
/// A watcher's beam: the child of the beam that shows it, how long its warning and its sweep
/// last, and the pause before it, in seconds.
/// </summary>
public class WatcherBeamConfigData : IConfigData
{
    public string id;
    public string visual;
    public float warningDuration;
    public float sweepDuration;
    public MinMaxRange pause = new MinMaxRange();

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
        return new WatcherBeamConfigData() { id = id, visual = visual, warningDuration = warningDuration, sweepDuration = sweepDuration, pause = pause };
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
