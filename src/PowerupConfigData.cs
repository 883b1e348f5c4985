using TabTale;

/// <summary>
/// A power-up.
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
        return new PowerupConfigData() { id = id };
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
