using UnityEngine;

/// <summary>
/// The map's daily reward: nothing in the game offers one yet, so it is never due.
/// </summary>
public class DailyRewardManager : MonoBehaviour
{
    public bool IsAvailable()
    {
        return false;
    }
}
