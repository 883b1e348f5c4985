using TabTale;

/// <summary>
/// A power-up: its type, how long it runs and when it starts blinking before its end, how long
/// after the level's previous power-up (or the start of play) it appears, and its strength: how
/// many times quicker the hero eats (LASAGNA) or runs (POOKIE).
/// </summary>
public class PowerupConfigData : IConfigData
{
    public enum Type
    {
        INVISIBILITY,
        TIMEFREEZE,
        LASAGNA,
        POOKIE,
        ODIE,
        TOM
    }

    public string id;
    public Type type;
    public float duration;
    public float blinkTime;
    public float spawnDelay;
    public float value;

    public string GetTableName()
    {
        return "powerup_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        return new PowerupConfigData() { id = id, type = type, duration = duration, blinkTime = blinkTime, spawnDelay = spawnDelay, value = value };
    }

    public bool IsBlob()
    {
        return false;
    }

    public string ToLogString()
    {
        return "PowerupConfigData: id:" + id;
    }
}
