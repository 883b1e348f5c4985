using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level's or a gate's button on the map: its stars, the gift box that unlocks at it, and a
/// gate's stars. Tapping it asks the map for the level's pre-level popup or the gate's popup.
/// </summary>
public class LevelStation : MonoBehaviour
{
    public Button button;
    public Text buttonText;
    public GameObject stars;
    public Image star1;
    public Image star2;
    public Image star3;
    public GameObject threeStarLights;
    public GameObject unlockGiftBoxSpawnPoint;
    public GameObject unlockGiftBox;
    public string unlockGiftGroupId;
    public bool unlockSeen;
    public bool isGate;
    public int levelindex;
    public int gateStars;
    public int gateRequirements;

    private MapUI _mapUI;

    public void SetMapUI(MapUI mapUI)
    {
        _mapUI = mapUI;
    }

    public void OnClickHandler()
    {
        if (isGate)
        {
            _mapUI.ShowGatePopup(this);
        }
        else
        {
            _mapUI.ShowPreLevelPopup(this);
        }
    }

    /// <summary>
    /// A gate opens once the levels before it have earned its stars.
    /// </summary>
    public bool IsGateUnlocked(int lastFoundLevel, int[] gateIndexes)
    {
        return gateStars >= gateRequirements;
    }

    public void DisplayGateNumbers()
    {
        buttonText.text = gateStars + "/" + gateRequirements;
    }
}
