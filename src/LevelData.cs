using System.Collections.Generic;

/// <summary>
/// A level in play, from its config: its time, the meals for a feeble and a full win, and the
/// meals each star needs.
/// </summary>
public class LevelData
{
    public LevelConfigData config;
    public float levelTimeLeft;
    public int currentTime;
    public int minScore;
    public int maxScore;
    public int maxStars;
    public List<int> pointsUntilNextStar;
    public int currentStarIndex;
    public int starsEarned;
    public int reviveCounter;

    public LevelData(LevelConfigData config)
    {
        this.config = config;
        levelTimeLeft = config.time;
        currentTime = (int)config.time;
        pointsUntilNextStar = new List<int> { config.oneStarScore, config.twoStarsScore, config.threeStarsScore };
        maxStars = pointsUntilNextStar.Count;
        minScore = config.oneStarScore;
        maxScore = config.threeStarsScore;
    }
}
