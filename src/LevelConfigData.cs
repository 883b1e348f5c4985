/*
 * A config record for one level, stored in the level_config table under its id. It holds the mode,
 * the tutorial type and steps, the layout, style and watcher by name, the patrons, the safe zone,
 * the star thresholds and time, plus the hunger, blinking and disappearance settings and the
 * allowed power-ups.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// A level: its mode, layout, students, watcher, time and star scores.
/// </summary>
public class LevelConfigData : IConfigData
{
    public string id;
    public GameDefinitions.GameModes gameMode;
    public TutorialLevel.TutorialLevelType tutorialType;
    public List<TutorialLevel.TutorialStep> tutorialSteps = new List<TutorialLevel.TutorialStep>();
    public string layout;
    public string visualStyle;
    public string watcher;
    public List<PatronDescription> patrons = new List<PatronDescription>();
    public LocatorDescription safeZoneDescription = new LocatorDescription();
    public int principalMaxAppearances;
    /// <summary>
    /// The three score thresholds, one per star count.
    /// </summary>
    public int oneStarScore;
    public int twoStarsScore;
    public int threeStarsScore;
    public float time;
    public bool dynamicFuuuEnabled;
    public List<float> interventionPoints = new List<float>();
    public float hungerDecreasePerMeal;
    public int maxPatronsBlinking;
    /// <summary>
    /// Two ranges, one for when patrons first disappear and one for the time between
    /// disappearances.
    /// </summary>
    public MinMaxRange patronDisappearanceStartTime = new MinMaxRange();
    public MinMaxRange patronTimeBetweenDisappearances = new MinMaxRange();
    public List<string> powerups = new List<string>();

    public string GetTableName()
    {
        return "level_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        // The five lists are copied into new lists. safeZoneDescription and the two MinMaxRange
        // fields are assigned directly, so if those types are classes, a clone shares them with
        // its source.
        return new LevelConfigData() { id = id, gameMode = gameMode, tutorialType = tutorialType, tutorialSteps = new List<TutorialLevel.TutorialStep>(tutorialSteps), layout = layout, visualStyle = visualStyle, watcher = watcher, patrons = new List<PatronDescription>(patrons), safeZoneDescription = safeZoneDescription, principalMaxAppearances = principalMaxAppearances, oneStarScore = oneStarScore, twoStarsScore = twoStarsScore, threeStarsScore = threeStarsScore, time = time, dynamicFuuuEnabled = dynamicFuuuEnabled, interventionPoints = new List<float>(interventionPoints), hungerDecreasePerMeal = hungerDecreasePerMeal, maxPatronsBlinking = maxPatronsBlinking, patronDisappearanceStartTime = patronDisappearanceStartTime, patronTimeBetweenDisappearances = patronTimeBetweenDisappearances, powerups = new List<string>(powerups) };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "LevelConfigData: id:" + id;
    }
}
