using TabTale;
using UnityEngine;

/// <summary>
/// The friends' scores on a level, shown while the player is logged in to the social network;
/// otherwise the invitation to log in shows instead.
/// </summary>
public class LevelFriendsLeaderboardView : GameView
{
    [Inject]
    public ISocialNetworkService socialNetworkService { get; set; }

    public GameObject leaderboard;
    public GameObject notLoggedIn;

    public void CheckLoginAndShowleaderboard(int levelIndex)
    {
        leaderboard.SetActive(socialNetworkService.IsLoggedIn);
        notLoggedIn.SetActive(!socialNetworkService.IsLoggedIn);
    }
}
