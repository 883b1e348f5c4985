using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hill of the map: its height, and its level and gate buttons in order.
/// </summary>
public class MapPrefabElement : MonoBehaviour
{
    public float height;
    public float heightOffset;
    public List<LevelStation> levels = new List<LevelStation>();
    public List<LevelStation> gates = new List<LevelStation>();

    /// <summary>
    /// Numbers the hill's levels after those already on the map, from the door's first level, and
    /// adds them and its gates to the map's lists.
    /// </summary>
    public void SetLevelNumbers(List<GameObject> allLevels, List<GameObject> allGates, int[] gateIndexes)
    {
        int first = (LevelLoader.doorConfigData.index - 1) * LevelLoader.LevelsPerMap;
        foreach (LevelStation level in levels)
        {
            level.levelindex = first + allLevels.Count;
            level.buttonText.text = (level.levelindex + 1).ToString();
            allLevels.Add(level.gameObject);
        }
        foreach (LevelStation gate in gates)
        {
            gate.isGate = true;
            allGates.Add(gate.gameObject);
        }
    }
}
