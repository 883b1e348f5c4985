using UnityEngine;

/// <summary>
/// A level's station on the map, and the gift box that unlocks at it.
/// </summary>
public class LevelStation : MonoBehaviour
{
    public GameObject unlockGiftBox;
    public bool unlockSeen;
}
