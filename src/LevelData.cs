using System.Collections.Generic;

/// <summary>
/// A level in play, from its config: time, meals and stars.
/// </summary>
public class LevelData
{
    public LevelConfigData config;
    public float levelTimeLeft;
    public int currentTime;
    public int minScore;
    public int maxScore;
    public int maxStars;
    public List<int> pointsUntilNextStar = new List<int>();
    public int currentStarIndex;
    public int starsEarned;
    public int reviveCounter;

    public LevelData(LevelConfigData config)
    {
        this.config = config;
    }
}
