/*
 * A config record for a classroom layout, stored in the layout_config table under its id. It holds
 * three lists of locator descriptions: obstacles, touch areas and decorations.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// Where a classroom's tables, seats and decorations stand.
/// </summary>
public class LayoutConfigData : IConfigData
{
    public string id;
    public List<LocatorDescription> obstacleDescriptions = new List<LocatorDescription>();
    public List<LocatorDescription> touchAreaDescriptions = new List<LocatorDescription>();
    public List<LocatorDescription> decorationDescriptions = new List<LocatorDescription>();

    public string GetTableName()
    {
        return "layout_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        // Each list is copied into a new list, so adding or removing entries on the clone leaves
        // the source's lists unchanged.
        return new LayoutConfigData() { id = id, obstacleDescriptions = new List<LocatorDescription>(obstacleDescriptions), touchAreaDescriptions = new List<LocatorDescription>(touchAreaDescriptions), decorationDescriptions = new List<LocatorDescription>(decorationDescriptions) };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "LayoutConfigData: id:" + id;
    }
}
