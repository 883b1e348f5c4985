/*
 * Holds one map's row from the "map_config" table: its ordered level names, its unlock mappings
 * and the image-name pools for each win, lose and quit outcome. Clone hands out a copy whose lists
 * and dictionaries are new instances, so editing the copy leaves the stored config as it was.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

public class MapConfigData : IConfigData
{
    public string id;
    /// <summary>
    /// Read by LevelLoader by level index, so door 2 with 20 levels per map uses entries 20 to 39.
    /// </summary>
    public List<string> levelNames = new List<string>();
    public Dictionary<string, string> unlocks = new Dictionary<string, string>();
    public Dictionary<string, string> unlockDoorPoints = new Dictionary<string, string>();

    public List<string> threeStarWinsImageNames = new List<string>();
    public List<string> lessThanThreeStarWinsImageNames = new List<string>();
    public List<string> loseOnAllPatronsLeftImageNames = new List<string>();
    public List<string> loseOnObjectiveFailedImageNames = new List<string>();
    public List<string> loseOnTimeOutImageNames = new List<string>();
    public List<string> loseOnBustedImageNames = new List<string>();
    public List<string> quitImageNames = new List<string>();


    public string GetTableName()
    {
        return "map_config";
    }

    public string GetId()
    {
        return id;
    }

    /// <summary>
    /// Copies every field. Since the elements are strings, the copy shares nothing that can be
    /// changed.
    /// </summary>
    public IConfigData Clone()
    {
        return new MapConfigData() { id = id, levelNames =  new List<string>(levelNames),
            unlocks = new Dictionary<string,string>(unlocks),
            unlockDoorPoints = new Dictionary<string, string>(unlockDoorPoints),
            threeStarWinsImageNames = new List<string>(threeStarWinsImageNames),
            lessThanThreeStarWinsImageNames = new List<string>(lessThanThreeStarWinsImageNames),
            loseOnAllPatronsLeftImageNames = new List<string>(loseOnAllPatronsLeftImageNames),
            loseOnObjectiveFailedImageNames = new List<string>(loseOnObjectiveFailedImageNames),
            loseOnTimeOutImageNames = new List<string>(loseOnTimeOutImageNames),
            loseOnBustedImageNames = new List<string>(loseOnBustedImageNames),
            quitImageNames = new List<string>(quitImageNames)
        };

    }

    public bool IsBlob()
    {
        return true;
    }

    public string ToLogString()
    {
        return "MapConfigData: id:" + id;
    }

}
