using UnityEngine;

/// <summary>
/// A yearbook entry: its two images, unlocked and locked, and the texts of its detail.
/// </summary>
public class AllCharactersProperty : MonoBehaviour
{
    public GameObject IconImgHolder;
    public GameObject UnlockImgHolder;
    public string unlockDesription;
    public string lockDesription;
    public string unlockAfterLevel;
    public string yearbooknamelocked;
    public string yearbooknameunlocked;
    public bool visible;
}
