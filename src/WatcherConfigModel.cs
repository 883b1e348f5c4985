using TabTale;

/// <summary>
/// The watchers.
/// </summary>
public class WatcherConfigModel : ConfigModel<WatcherConfigData>
{
}
