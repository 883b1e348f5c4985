/*
 * Returns every loaded watcher config as a new list on each call.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;

/// <summary>
/// The watchers.
/// </summary>
public class WatcherConfigModel : ConfigModel<WatcherConfigData>
{
    public List<WatcherConfigData> GetAllWatcherConfigs()
    {
        return _configs.ToList();
    }
}
