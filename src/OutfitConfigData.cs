/*
 * Config record read from the outfit_config table and keyed by id. It ties a costume item, by
 * itemConfigId, to a list of level effects.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// A costume's effects on a level.
/// </summary>
public class OutfitConfigData : IConfigData
{
    public string id;
    public string itemConfigId;
    public List<OutfitEffect> effects = new List<OutfitEffect>();

    public string GetTableName()
    {
        return "outfit_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        // The clone gets a new effects list, so adding or removing entries on one leaves the
        // other's list unchanged.
        return new OutfitConfigData() { id = id, itemConfigId = itemConfigId, effects = new List<OutfitEffect>(effects) };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "OutfitConfigData: id:" + id;
    }
}
