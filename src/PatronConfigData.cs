/*
 * Config record from the patron_config table, keyed by id. Besides the look and the double-points
 * flag, it carries meal counters, food, assets and generic properties.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// A student: its look, and whether its meals count double.
/// </summary>
public class PatronConfigData : IConfigData
{
    /// <summary>
    /// Two moods are declared, but no field of this record stores which one applies.
    /// </summary>
    public enum Mood
    {
        NORMAL,
        ANGRY
    }

    public string id;
    public string visual;
    public bool doublePoints;
    public int mealsUntilAngry;
    public int food;
    public List<AssetData> assets = new List<AssetData>();
    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string GetTableName()
    {
        return "patron_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        // The clone gets its own assets and properties lists, so list edits on one leave the other
        // untouched.
        return new PatronConfigData() { id = id, visual = visual, doublePoints = doublePoints, mealsUntilAngry = mealsUntilAngry, food = food, assets = new List<AssetData>(assets), properties = new List<GenericPropertyData>(properties) };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "PatronConfigData: id:" + id;
    }
}
