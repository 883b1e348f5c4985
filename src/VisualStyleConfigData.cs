/*
 * Config row from visual_style_config that sets a classroom's look: a background, a map for each
 * kind of layout slot from slot name to the prefab names that may fill it, and flat choice lists
 * for the safe zone and principa.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// Which prefabs dress a classroom: for each name in a layout, the prefabs to choose from.
/// </summary>
public class VisualStyleConfigData : IConfigData
{
    public string id;
    public string background;
    public Dictionary<string, List<string>> obstaclesToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> touchPositionsToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> decorationToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> patronToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> watcherToChoices = new Dictionary<string, List<string>>();
    public List<string> safeZoneChoices = new List<string>();
    public List<string> principaChoices = new List<string>();

    public string GetTableName()
    {
        return "visual_style_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        // Each dictionary is copied, but the choice lists inside are the same List objects, so
        // editing a list through the clone also changes this record.
        return new VisualStyleConfigData() { id = id, background = background, obstaclesToChoices = new Dictionary<string, List<string>>(obstaclesToChoices), touchPositionsToChoices = new Dictionary<string, List<string>>(touchPositionsToChoices), decorationToChoices = new Dictionary<string, List<string>>(decorationToChoices), patronToChoices = new Dictionary<string, List<string>>(patronToChoices), watcherToChoices = new Dictionary<string, List<string>>(watcherToChoices), safeZoneChoices = new List<string>(safeZoneChoices), principaChoices = new List<string>(principaChoices) };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "VisualStyleConfigData: id:" + id;
    }
}
