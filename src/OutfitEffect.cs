/// <summary>
/// What a costume changes: a power-up's duration, the level's time or the hunger time.
/// </summary>
public class OutfitEffect
{
    public enum Effect
    {
        GAME_TIME,
        HUNGER_TIME
    }

    public Effect type;
    // Only an effect on a power-up's duration names its power.
    public PowerupConfigData.Type? power;
    public float value;
}
