/*
 * Config row from watcher_config describing one watcher: its visual name, weighted lists of normal
 * and alert beams, and its assets and generic properties.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// A watcher: its look and the beams it sweeps, by weight.
/// </summary>
public class WatcherConfigData : IConfigData
{
    public string id;
    public string visualName;
    public List<WeightedItem> normalBeams = new List<WeightedItem>();
    public List<WeightedItem> alertBeams = new List<WeightedItem>();
    public List<AssetData> assets = new List<AssetData>();
    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string GetTableName()
    {
        return "watcher_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        // The clone owns new lists, so adding or removing beams, assets or properties there leaves
        // this config unchanged.
        return new WatcherConfigData() { id = id, visualName = visualName, normalBeams = new List<WeightedItem>(normalBeams), alertBeams = new List<WeightedItem>(alertBeams), assets = new List<AssetData>(assets), properties = new List<GenericPropertyData>(properties) };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "WatcherConfigData: id:" + id;
    }
}
